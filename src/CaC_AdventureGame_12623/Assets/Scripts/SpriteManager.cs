/*
 * Keeps a singleton that persists across scenes and is built from the "Tool/SpriteManager" prefab.
 * It holds the built-in sprites and resolves sprite ids. GetInstance rebuilds allSpriteList
 * whenever the GameData instance differs from the cached one. The list joins the inspector
 * spriteList with each background info's bg sprites, its first bottom sprite, its fo sprites and
 * its ornament sprites. Id lookups go to the current GameData's SpriteDataArray. When there is no
 * game data or it has no array, they use a lazily built fallback array that skips external data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteManager : MonoBehaviour {

    public List<Sprite> spriteList = new List<Sprite>();
    private GameData currentGameData;

    /// <summary>
    /// Dropping the cached game data makes the next GetInstance reload. The exception is when
    /// GameData.GetInstance() is also null, because then the two still compare equal.
    /// </summary>
    public static void ClearGameData() {
        GetInstance().currentGameData = null;
    }

    public static void UpdateSprite() {
        Debug.Log("精灵图片更新！");
        // The GetInstance call here can itself trigger a nested rebuild after a game data change.
        // Clearing afterwards leaves the list with a single copy.
        GetInstance().allSpriteList.Clear();

        for (int i = 0; i < GetInstance().spriteList.Count; i++) {
            GetInstance().allSpriteList.Add(GetInstance().spriteList[i]);
        }

        for (int i = 0; i < GetInstance().gbsiList.Count; i++) {
            if (GetInstance().gbsiList[i].bgList.Count > 0) {
                for (int j = 0; j < GetInstance().gbsiList[i].bgList.Count; j++) {
                    GetInstance().allSpriteList.Add(GetInstance().gbsiList[i].bgList[j]);
                }
            }
            if (GetInstance().gbsiList[i].bottomList.Count > 0) {
                // Only the first bottom sprite of each background info is included.
                GetInstance().allSpriteList.Add(GetInstance().gbsiList[i].bottomList[0]);
            }
            for (int j = 0; j < GetInstance().gbsiList[i].foList.Count; j++) {
                GetInstance().allSpriteList.Add(GetInstance().gbsiList[i].foList[j]);
            }

            for (int j = 0; j < GetInstance().gbsiList[i].ornamentList.Count; j++) {
                GetInstance().allSpriteList.Add(GetInstance().gbsiList[i].ornamentList[j]);
            }
        }
    }

    public Sprite folder;

    public static Sprite GetBelvanexSprite() {
        return GetInstance().belvanexSprite;
    }

    public Sprite belvanexSprite;

    public Sprite useObjectAttributesDataArraySprite;


    public static Sprite GetNullSprite() {
        return GetInstance().nullSprite;
    }
    public Sprite nullSprite;
    public static SpriteDataArray spda = null;
    public static SpriteDataArray Spda {
        get {
            if (spda == null) {
                spda = new SpriteDataArray();
                // This is set before LoadData so the fallback holds only the built-in sprite data.
                spda.isLoadExternalData = false;
                spda.LoadData();
            }
            return spda;
        }
    }
    public static SpriteDataArray GetSpriteDataArray() {
        if (GameData.GetInstance() == null || GameData.GetInstance().spda == null) {
            return Spda;
        } else {
            return GameData.GetInstance().spda;
        }
    }

    public static Sprite GetSprite(string id, bool useNull = false) {
        SpriteDataArray spda = null;
        if (GameData.GetInstance() == null || GameData.GetInstance().spda == null) {
            spda = Spda;
        } else {
            spda = GameData.GetInstance().spda;
        }
        Sprite sp = spda.GetSprite(id);
        if (sp != null) {
            // Naming an unnamed sprite after its id lets GetPath return that id later.
            if (sp.name == null || sp.name == string.Empty) {
                sp.name = id;
            }
        }
        if (sp != null) {
            return sp;
        }
        // Callers that need to detect a missing id pass useNull, and all others get the nullSprite
        // placeholder.
        if (useNull) {
            return null;
        }
        return GetNullSprite();
    }

    //通过ids获取对应的图片数组
    public static Sprite[] GetSprites(string[] ids, bool useNull = false) {
        // A null id array yields null rather than an empty array, and each element follows the
        // fallback rules of GetSprite.
        if (ids == null) return null;

        Sprite[] sps = new Sprite[ids.Length];
        for (int i = 0; i < sps.Length; i++) {
            sps[i] = GetSprite(ids[i], useNull);
        }

        return sps;
    }

    public static string GetPath(Sprite sprite) {
        if (sprite == null) {
            return "Null";
        }
        return sprite.name;
    }

    public List<Sprite> allSpriteList = new List<Sprite>();

    public List<SpriteData> sdList = new List<SpriteData>();


    public List<GameBackgroundSpriteInfo> gbsiList = new List<GameBackgroundSpriteInfo>();

    public List<Sprite> bgList = new List<Sprite>();
    public List<Sprite> foList = new List<Sprite>();
    public List<Sprite> ornamentList = new List<Sprite>();

    private static SpriteManager instance;

    public static SpriteManager GetInstance() {
        // Unity's null check also catches a destroyed instance. The replacement is kept across
        // scene loads.
        if (!instance) {
            instance = OBJ.Create("Tool/SpriteManager").GetComponent<SpriteManager>();
            UpdateSprite();
            DontDestroyOnLoad(instance.gameObject);
        }

        // Comparing against the live GameData instance means that loading a new game reloads the
        // sprite list on the next access.
        if (instance.currentGameData != GameData.GetInstance()) {
            Debug.Log("图片重新加载！");
            instance.currentGameData = GameData.GetInstance();
            Clear();
            UpdateSprite();
        }

        return instance;
    }

    public static void Clear() {
        // This does nothing before the singleton exists, and it never creates one.
        if (instance) {
            instance.sdList.Clear();
            instance.allSpriteList.Clear();
        }
    }

    public static Sprite[] GetInternalSprites() {
        return GetInstance().spriteList.ToArray();
    }

    public static Sprite[] GetAllSprite() {
        return GetInstance().allSpriteList.ToArray();
    }

    public static SpriteData[] GetAllSpriteData() {
        // This reads from the sprite data array, not from allSpriteList.
        return GetSpriteDataArray().GetAllSpriteData();
    }
}
