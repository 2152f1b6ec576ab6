/*
 * Builds the built-in catalogue of sprite animations and defines how each animation's frames
 * become sprites. AnimationDataArray is a DataArray typed to AnimationData. LoadInternalData
 * builds 17 AnimationData entries in code, each holding one or more AnimationInfoData clips. It
 * gives every entry an id equal to its name and registers it through AddInternalData, and
 * GetAnimationData then fetches an entry by that id. Each AnimationInfoData keeps its frames as
 * sprite names in iconPath and turns them into Sprite objects on demand in GetSpriteArray, caching
 * the result; the two SetSpriteArray overloads fill the names and the cache together instead.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Typed collection of AnimationData that relies on the base DataArray methods GetAllDataArray,
/// GetData and AddInternalData for storage and lookup; this subclass adds the built-in entries and
/// typed accessors.
/// </summary>
public class AnimationDataArray : DataArray
{
    /// <summary>
    /// Passes AnimationData to the base through SetType and starts from an empty AnimationData
    /// array rather than null.
    /// </summary>
    public AnimationDataArray()
    {
        SetType<AnimationData>();
        da = new AnimationData[] { };
    }
    /// <summary>
    /// JsonIgnore keeps this computed view out of Newtonsoft serialization. Each read calls
    /// GetAllDataArray again, so store the result in a local when looping over it.
    /// </summary>
    [JsonIgnore]
    public AnimationData[] adArray
    {
        get { return GetAllDataArray<AnimationData>(); }
    }
    /// <summary>
    /// Creates every built-in animation in memory first and registers none until the final loop.
    /// Single-clip entries get a one-element aidArray built directly. Multi-clip player entries
    /// collect their clips in lid, copy them out with ToArray, and then clear lid for the next
    /// entry.
    /// </summary>
    public override void LoadInternalData()
    {
        // l gathers the finished entries in registration order; lid is a scratch list reused for
        // the clips of each multi-clip entry.
        List<AnimationData> l = new List<AnimationData>();
        List<AnimationInfoData> lid = new List<AnimationInfoData>();

        // The first seven entries, Gold through IW_Cherry, each carry a single clip named Idle. ad
        // and aid are given fresh objects for every entry, so entries already added to l are not
        // changed.
        AnimationData ad = new AnimationData();
        ad.name = "Gold";
        AnimationInfoData aid = new AnimationInfoData();
        aid.name = "Idle";
        // Frame names stay as strings here and are resolved to sprites only on the first
        // GetSpriteArray call.
        aid.iconPath = new string[] { "Gold&Idle&1", "Gold&Idle&2", "Gold&Idle&3", "Gold&Idle&4", "Gold&Idle&5", "Gold&Idle&6" };
        // 0.6 overrides the class default of 1; loop is set explicitly even though true is also
        // the default.
        aid.playTime = 0.6f;
        aid.loop = true;
        // Built in place, so lid is not touched by single-clip entries and is still empty when the
        // Player block starts.
        ad.aidArray = new AnimationInfoData[] { aid };
        l.Add(ad);

        ad = new AnimationData();
        ad.name = "Diamond";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        aid.iconPath = new string[] { "Diamond&Idle&1", "Diamond&Idle&2", "Diamond&Idle&3", "Diamond&Idle&4"};
        aid.playTime = 0.6f;
        aid.loop = true;
        ad.aidArray = new AnimationInfoData[] { aid };
        l.Add(ad);

        ad = new AnimationData();
        ad.name = "Star";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        // GetSpriteArray resolves names index for index, so this listed order is the frame order,
        // not the numeric order of the names.
        aid.iconPath = new string[] { "Star_Idle1", "Star_Idle3", "Star_Idle4", "Star_Idle2", "Star_Idle4" };
        aid.playTime = 0.6f;
        aid.loop = true;
        ad.aidArray = new AnimationInfoData[] { aid };
        l.Add(ad);

        ad = new AnimationData();
        ad.name = "JumpRegion";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        aid.iconPath = new string[] { "JumpRegion1", "JumpRegion2", "JumpRegion3" };
        aid.playTime = 0.6f;
        aid.loop = true;
        ad.aidArray = new AnimationInfoData[] { aid };
        l.Add(ad);

        ad = new AnimationData();
        ad.name = "Silt";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        aid.iconPath = new string[] { "Brick_Silt_Idle1", "Brick_Silt_Idle2", "Brick_Silt_Idle3", "Brick_Silt_Idle4", "Brick_Silt_Idle5", "Brick_Silt_Idle6" };
        // 1 equals the field default; Silt, Brick_Danger and IW_Cherry use it, while the four
        // entries before them use 0.6.
        aid.playTime = 1;
        aid.loop = true;
        ad.aidArray = new AnimationInfoData[] { aid };
        l.Add(ad);

        ad = new AnimationData();
        ad.name = "Brick_Danger";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        aid.iconPath = new string[] { "Brick_Danger_Idle0", "Brick_Danger_Idle1", "Brick_Danger_Idle2", "Brick_Danger_Idle3", "Brick_Danger_Idle4", "Brick_Danger_Idle5", "Brick_Danger_Idle6", "Brick_Danger_Idle7" };
        aid.playTime = 1;
        // This is the only built-in clip with loop false; every other clip either sets true or
        // keeps the default of true.
        aid.loop = false;
        ad.aidArray = new AnimationInfoData[] { aid };
        l.Add(ad);

        ad = new AnimationData();
        ad.name = "IW_Cherry";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        aid.iconPath = new string[] { "IW_Cherry", "IW_Cherry2" };
        aid.playTime = 1;
        aid.loop = true;
        ad.aidArray = new AnimationInfoData[] { aid };
        l.Add(ad);

        // Player and the nine entries after it share one layout of five clips. Idle has priority
        // 0, no tag and playTime 0.6. MoveRight has priority 1, tag Move and 0.3. JumpUp and
        // JumpFall have priority 2, tag Jump and 0.1. Climb has priority 2, no tag and 0.1. Only
        // the sprite names differ between these entries.
        ad = new AnimationData();
        ad.name = "Player";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        aid.iconPath = new string[] { "SanRen_Idle1", "SanRen_Idle2", "SanRen_Idle3", "SanRen_Idle4" };
        aid.playTime = 0.6f;
        aid.loop = true;
        lid.Add(aid);
        // aid must be a new object before each further clip, because lid holds a reference to the
        // previous one and editing it in place would change a clip already added.
        aid = new AnimationInfoData();
        aid.name = "MoveRight";
        aid.iconPath = new string[] { "SanRen_Run1", "SanRen_Run2", "SanRen_Run3", "SanRen_Run4" };
        // Only Idle keeps the default priority of 0, so the five clips run 0, 1, 2, 2, 2.
        aid.priority = 1;
        aid.playTime = 0.3f;
        // MoveRight is the only clip tagged Move; JumpUp and JumpFall share Jump, while Idle and
        // Climb leave tag null.
        aid.tag = "Move";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpUp";
        aid.iconPath = new string[] { "SanRen_Jump1", "SanRen_Jump2" };
        aid.priority = 2;
        aid.playTime = 0.1f;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpFall";
        aid.iconPath = new string[] { "SanRen_Fall1", "SanRen_Fall2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        // Climb sets neither loop nor tag, so it loops by the field default and its tag is null.
        aid.name = "Climb";
        aid.iconPath = new string[] { "SanRen_Climb1", "SanRen_Climb2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        lid.Add(aid);
        // ToArray copies the list contents into a new array, so the lid.Clear() that follows
        // leaves this entry's aidArray intact.
        ad.aidArray = lid.ToArray();
        l.Add(ad);


        // Clearing here keeps Player's five clips out of Player2; each later block clears lid
        // right after its ToArray for the same reason.
        lid.Clear();
        ad = new AnimationData();
        ad.name = "Player2";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        aid.iconPath = new string[] { "SanRen_MZ_Idle1", "SanRen_MZ_Idle2", "SanRen_MZ_Idle3", "SanRen_MZ_Idle4" };
        aid.playTime = 0.6f;
        aid.loop = true;
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "MoveRight";
        aid.iconPath = new string[] { "SanRen_MZ_Run1", "SanRen_MZ_Run2", "SanRen_MZ_Run3", "SanRen_MZ_Run4" };
        aid.priority = 1;
        aid.playTime = 0.3f;
        aid.tag = "Move";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpUp";
        aid.iconPath = new string[] { "SanRen_MZ_Jump1", "SanRen_MZ_Jump2" };
        aid.priority = 2;
        aid.playTime = 0.1f;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpFall";
        aid.iconPath = new string[] { "SanRen_MZ_Fall1", "SanRen_MZ_Fall2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "Climb";
        aid.iconPath = new string[] { "SanRen_MZ_Climb1", "SanRen_MZ_Climb2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        lid.Add(aid);
        ad.aidArray = lid.ToArray();
        l.Add(ad);
        lid.Clear();


        ad = new AnimationData();
        ad.name = "Player3";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        aid.iconPath = new string[] { "CSanRen_Idle1", "CSanRen_Idle2", "CSanRen_Idle3", "CSanRen_Idle4" };
        aid.playTime = 0.6f;
        aid.loop = true;
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "MoveRight";
        aid.iconPath = new string[] { "CSanRen_Run1", "CSanRen_Run2", "CSanRen_Run3", "CSanRen_Run4" };
        aid.priority = 1;
        aid.playTime = 0.3f;
        aid.tag = "Move";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpUp";
        aid.iconPath = new string[] { "CSanRen_Jump1", "CSanRen_Jump2" };
        aid.priority = 2;
        aid.playTime = 0.1f;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpFall";
        aid.iconPath = new string[] { "CSanRen_Fall1", "CSanRen_Fall2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "Climb";
        aid.iconPath = new string[] { "CSanRen_Climb1", "CSanRen_Climb2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        lid.Add(aid);
        ad.aidArray = lid.ToArray();
        l.Add(ad);
        lid.Clear();

        ad = new AnimationData();
        ad.name = "Player4";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        // Four frames with the second image repeated, giving a 1-2-3-2 idle cycle; Player_Robot's
        // Idle uses the same pattern.
        aid.iconPath = new string[] { "ISR_Idle1", "ISR_Idle2", "ISR_Idle3" ,"ISR_Idle2"};
        aid.playTime = 0.6f;
        aid.loop = true;
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "MoveRight";
        aid.iconPath = new string[] { "ISR_Run1", "ISR_Run2", "ISR_Run3", "ISR_Run4" };
        aid.priority = 1;
        aid.playTime = 0.3f;
        aid.tag = "Move";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpUp";
        aid.iconPath = new string[] { "ISR_Jump1", "ISR_Jump2" };
        aid.priority = 2;
        aid.playTime = 0.1f;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpFall";
        aid.iconPath = new string[] { "ISR_Fall1", "ISR_Fall2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "Climb";
        aid.iconPath = new string[] { "ISR_Climb1", "ISR_Climb2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        lid.Add(aid);
        ad.aidArray = lid.ToArray();
        l.Add(ad);
        lid.Clear();

        ad = new AnimationData();
        ad.name = "Player5";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        aid.iconPath = new string[] { "KSR_Idle1", "KSR_Idle2", "KSR_Idle3", "KSR_Idle4" };
        aid.playTime = 0.6f;
        aid.loop = true;
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "MoveRight";
        aid.iconPath = new string[] { "KSR_Run1", "KSR_Run2", "KSR_Run3", "KSR_Run4" };
        aid.priority = 1;
        aid.playTime = 0.3f;
        aid.tag = "Move";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpUp";
        aid.iconPath = new string[] { "KSR_Jump1", "KSR_Jump2" };
        aid.priority = 2;
        aid.playTime = 0.1f;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpFall";
        aid.iconPath = new string[] { "KSR_Fall1", "KSR_Fall2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "Climb";
        aid.iconPath = new string[] { "KSR_Climb1", "KSR_Climb2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        lid.Add(aid);
        ad.aidArray = lid.ToArray();
        l.Add(ad);
        lid.Clear();

        ad = new AnimationData();
        ad.name = "Player6";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        aid.iconPath = new string[] { "LSR_Idle1", "LSR_Idle2", "LSR_Idle3", "LSR_Idle4" };
        aid.playTime = 0.6f;
        aid.loop = true;
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "MoveRight";
        aid.iconPath = new string[] { "LSR_Run1", "LSR_Run2", "LSR_Run3", "LSR_Run4" };
        aid.priority = 1;
        aid.playTime = 0.3f;
        aid.tag = "Move";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpUp";
        aid.iconPath = new string[] { "LSR_Jump1", "LSR_Jump2" };
        aid.priority = 2;
        aid.playTime = 0.1f;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpFall";
        aid.iconPath = new string[] { "LSR_Fall1", "LSR_Fall2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "Climb";
        aid.iconPath = new string[] { "LSR_Climb1", "LSR_Climb2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        lid.Add(aid);
        ad.aidArray = lid.ToArray();
        l.Add(ad);
        lid.Clear();

        ad = new AnimationData();
        ad.name = "Player7";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        aid.iconPath = new string[] { "WSR_Idle1", "WSR_Idle2", "WSR_Idle3", "WSR_Idle4" };
        aid.playTime = 0.6f;
        aid.loop = true;
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "MoveRight";
        aid.iconPath = new string[] { "WSR_Run1", "WSR_Run2", "WSR_Run3", "WSR_Run4" };
        aid.priority = 1;
        aid.playTime = 0.3f;
        aid.tag = "Move";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpUp";
        aid.iconPath = new string[] { "WSR_Jump1", "WSR_Jump2" };
        aid.priority = 2;
        aid.playTime = 0.1f;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpFall";
        aid.iconPath = new string[] { "WSR_Fall1", "WSR_Fall2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "Climb";
        aid.iconPath = new string[] { "WSR_Climb1", "WSR_Climb2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        lid.Add(aid);
        ad.aidArray = lid.ToArray();
        l.Add(ad);
        lid.Clear();

        ad = new AnimationData();
        ad.name = "Player_Kid";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        aid.iconPath = new string[] { "IW_Kid_Idle1", "IW_Kid_Idle2", "IW_Kid_Idle3", "IW_Kid_Idle4" };
        aid.playTime = 0.6f;
        aid.loop = true;
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "MoveRight";
        aid.iconPath = new string[] { "IW_Kid_Run1", "IW_Kid_Run2", "IW_Kid_Run3", "IW_Kid_Run4" };
        aid.priority = 1;
        aid.playTime = 0.3f;
        aid.tag = "Move";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpUp";
        aid.iconPath = new string[] { "IW_Kid_Jump1", "IW_Kid_Jump2" };
        aid.priority = 2;
        aid.playTime = 0.1f;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpFall";
        aid.iconPath = new string[] { "IW_Kid_Fall1", "IW_Kid_Fall2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "Climb";
        aid.iconPath = new string[] { "IW_Kid_Climb1", "IW_Kid_Climb2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        lid.Add(aid);
        ad.aidArray = lid.ToArray();
        l.Add(ad);
        lid.Clear();

        ad = new AnimationData();
        ad.name = "Player_LKid";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        aid.iconPath = new string[] { "IW_LKid_Idle1", "IW_LKid_Idle2", "IW_LKid_Idle3", "IW_LKid_Idle4" };
        aid.playTime = 0.6f;
        aid.loop = true;
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "MoveRight";
        aid.iconPath = new string[] { "IW_LKid_Run1", "IW_LKid_Run2", "IW_LKid_Run3", "IW_LKid_Run4" };
        aid.priority = 1;
        aid.playTime = 0.3f;
        aid.tag = "Move";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpUp";
        aid.iconPath = new string[] { "IW_LKid_Jump1", "IW_LKid_Jump2" };
        aid.priority = 2;
        aid.playTime = 0.1f;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpFall";
        aid.iconPath = new string[] { "IW_LKid_Fall1", "IW_LKid_Fall2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "Climb";
        aid.iconPath = new string[] { "IW_LKid_Climb1", "IW_LKid_Climb2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        lid.Add(aid);
        ad.aidArray = lid.ToArray();
        l.Add(ad);
        lid.Clear();

        ad = new AnimationData();
        ad.name = "Player_Robot";
        aid = new AnimationInfoData();
        aid.name = "Idle";
        aid.iconPath = new string[] { "Robot_Idle1", "Robot_Idle2", "Robot_Idle3","Robot_Idle2" };
        aid.playTime = 0.6f;
        aid.loop = true;
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "MoveRight";
        // Two run frames where the other player entries use four, with the same 0.3 playTime.
        aid.iconPath = new string[] { "Robot_Run1", "Robot_Run2" };
        aid.priority = 1;
        aid.playTime = 0.3f;
        aid.tag = "Move";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpUp";
        aid.iconPath = new string[] { "Robot_Jump1", "Robot_Jump2" };
        aid.priority = 2;
        aid.playTime = 0.1f;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "JumpFall";
        aid.iconPath = new string[] { "Robot_Fall1", "Robot_Fall2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        aid.tag = "Jump";
        lid.Add(aid);
        aid = new AnimationInfoData();
        aid.name = "Climb";
        aid.iconPath = new string[] { "Robot_Fall1", "Robot_Fall2" };
        aid.playTime = 0.1f;
        aid.priority = 2;
        lid.Add(aid);
        ad.aidArray = lid.ToArray();
        l.Add(ad);
        lid.Clear();


        // Runs after all entries exist. id is copied from name, so names are the lookup keys:
        // GetAnimationData("Player3") returns the entry built from the CSanRen sprites. Entries
        // are registered one by one in list order.
        for (int i = 0; i < l.Count; i++)
        {
            l[i].id = l[i].name;
            AddInternalData(l[i], false, false);
        }
    }
    /// <summary>
    /// Typed lookup by id. Because ids equal names for the built-in entries, the name string is the
    /// key; the result for an unknown id is whatever GetData returns.
    /// </summary>
    public AnimationData GetAnimationData(string id)
    {
        return GetData<AnimationData>(id);
    }
}


/// <summary>
/// One named clip of an animation: an ordered list of frame names with timing, looping, priority
/// and tag settings, plus a sprite cache filled on demand.
/// </summary>
public class AnimationInfoData
{
    public string name;
    /// <summary>
    /// A clip that does not set these fields gets playTime 1, loop true, priority 0 and a null tag.
    /// </summary>
    public float playTime = 1;
    public bool loop = true;
    public string tag;
    public string[] iconPath;
    public float priority;
    /// <summary>
    /// Private cache that parallels iconPath. Newtonsoft skips non-public fields by default, so
    /// only iconPath is persisted, and the cache is rebuilt on the next GetSpriteArray call after
    /// loading.
    /// </summary>
    Sprite[] sprites;
    public AnimationInfoData()
    {
    }
    /// <summary>
    /// Replaces both arrays at once, storing each SpriteData id as the frame name and its GetSprite
    /// result as the cached sprite, so names and cache stay index-aligned. A null argument throws.
    /// </summary>
    public void SetSpriteArray(SpriteData[] sps)
    {
        iconPath = new string[sps.Length];
        sprites = new Sprite[sps.Length];
        for (int i = 0; i < sps.Length; i++)
        {
            iconPath[i] = sps[i].id;
            sprites[i] = sps[i].GetSprite();
        }
    }
    /// <summary>
    /// Works like the SpriteData overload but takes ready Sprite objects and uses each Sprite.name
    /// as the frame name. That name is what GetSpriteArray looks up whenever the cache is empty.
    /// </summary>
    public void SetSpriteArray(Sprite[] sps)
    {
        iconPath = new string[sps.Length];
        sprites = new Sprite[sps.Length];
        for (int i = 0; i < sps.Length; i++)
        {
            iconPath[i] = sps[i].name;
            sprites[i] = sps[i];
        }
    }

    /// <summary>
    /// Returns the cache if one exists; otherwise builds it once from iconPath, which must be
    /// non-null then. After caching, changing iconPath alone has no effect, so frames must be
    /// changed through a SetSpriteArray overload.
    /// </summary>
    public Sprite[] GetSpriteArray()
    {
        if (sprites != null)
        {
            return sprites;
        }
        sprites = new Sprite[iconPath.Length];
        for (int i = 0; i < iconPath.Length; i++)
        {
            // Whatever GetSprite returns for a name is cached at the same index, so a failed
            // lookup stays in the cache until the arrays are replaced.
            sprites[i] = SpriteManager.GetSprite(iconPath[i], false);
        }
        return sprites;
    }
}
