/*
 * Keeps a unit's inventory of ItemData entries, its current selection, an on-screen item panel and
 * the pipeline for using items. Items arrive through Add, whether replayed from the saved archive
 * at start, taken from initItems, or passed in by other calls. Add merges stacks by id, creates
 * each item's related skills once and fires unit events. The selection lives behind
 * CurrentItemData, whose setter refreshes the resource display through SetItemGrd. The switch, use
 * and direct-use keys and the axis open the panel, move the selection and call OnUseItem, which
 * checks bans, conditions and related skills before running the action, restarting the cooldown
 * and spending a use. The list is written back to the archive after changes and on destroy, except
 * while LoadItemDataArchive is replaying it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[SkillInfo( Name = "物品控制")]
[FunctionClassInfo(Name = "技能_物品控制")]
public class SK_ItemControl : Skill
{
    [Info(Name = "目标类型")]
    public string targetType = "HostPlayer";
    [Info(Name = "开关按键")]
    public ControlKey switchCK = ControlKey.Item;
    [Info(Name = "使用按键")]
    public ControlKey useCK = ControlKey.Interaction;
    [Info(Name = "直接使用按键")]
    public ControlKey directUseCK = ControlKey.UseItem;
    [Info(Name = "初始物品", SetType = typeof(ItemData[]))]
    public string[] initItems;

    /// <summary>
    /// Held items, one entry per id, in order of first acquisition; this order drives the wrapping
    /// in SelectItem_Next.
    /// </summary>
    public List<ItemData> list = new List<ItemData>();
    /// <summary>
    /// Skills created for items' related skills, keyed by GetItemDataSkillKey so each item and
    /// association pair is created at most once.
    /// </summary>
    private Dictionary<string, Skill> skDic = new Dictionary<string, Skill>();


    /// <summary>
    /// Shared resource entry named "CItem" that shows the current item's icon and count; it is null
    /// while nothing is selected.
    /// </summary>
    private GameResourceData grd;
    private ItemData currentItemData;
    /// <summary>
    /// True only while LoadItemDataArchive runs; it lets Add bypass the no-pickup rule and stops
    /// SaveItemDataArchive from writing during the replay.
    /// </summary>
    private bool isLoadItemDataArchive = false;
    /// <summary>
    /// Set when the list came from the world archive, so OnSkillDestroy writes it back there
    /// instead of the cache.
    /// </summary>
    private bool useWorldItemData = false;
    /// <summary>
    /// Open item panel, or null when closed; IsOpenItemPanel reports its presence, and the use key
    /// acts only while it exists.
    /// </summary>
    private UI_ItemPanel ip;
    protected override void SetControlKey()
    {
        base.SetControlKey();
        this.AddControlKey(this.switchCK);
        this.AddControlKey(this.useCK);
        this.AddControlKey(this.directUseCK);
    }

    /// <summary>
    /// The getter picks the first held item when nothing is selected. If the selection is no longer
    /// in the list, it drops it and re-enters itself to pick list[0], or stays null on an empty
    /// list. Neither path fires the SelectItem event.
    /// </summary>
    private ItemData CurrentItemData
    {
        get
        {
            if(this.currentItemData == null)
            {
                if (this.list.Count > 0)
                    this.currentItemData = this.list[0];

                this.SetItemGrd();
            }
            else if(!this.list.Contains(this.currentItemData))
            {
                this.currentItemData = null;
                this.SetItemGrd();
                return CurrentItemData;
            }

            return this.currentItemData;
        }
        set
        {
            // Re-selecting the same item returns early, so SelectItem fires only on a real change.
            if (this.currentItemData == value)
                return;
            this.currentItemData = value;
            this.SetItemGrd();

            if (this.currentItemData == null)
                return;

            // ItemData.triggerItemData holds the selected item only for the duration of the event,
            // so handlers can read it without it lingering for later events.
            ItemData.triggerItemData = this.currentItemData;
            this.unit.RunUnitEvnet(UnitEvent.SelectItem);
            ItemData.triggerItemData = null;
        }
    }


    /// <summary>
    /// Builds the skDic key from the item id and association id; item "A" with association "S1"
    /// gives "A_S1".
    /// </summary>
    public string GetItemDataSkillKey(ItemData id, SkillAssociationData sad)
    {
        return id.id + "_" + sad.id;
    }

    protected override void OnInit()
    {
        base.OnInit();
        this.canSetEnabled = false;
    }

    protected override void OnStart()
    {
        base.OnStart();

        // Archive items are added first, so the initItems loop below can skip ids already held
        // instead of stacking their counts.
        this.LoadItemDataArchive();

        if (this.initItems != null)
        {
            for (int i = 0; i < this.initItems.Length; i++)
            {
                ItemData id = GameData.GetInstance().ida.GetItemData(this.initItems[i]);
                // Only ids not yet held are added. Because isLoadItemDataArchive is false here, a
                // level with Gatd.unGetItem set blocks these starting items too.
                if (id != null && this.GetItem(id) == null)
                    this.Add(id);
            }
        }
    }

    private void SaveItemDataArchive(string id = null)
    {
        // Skips writes during the replay, so each replayed Add does not write a half-built list
        // into the cache archive.
        if (this.isLoadItemDataArchive)
            return;
        // Only units matching targetType persist anything. With id null the whole list is stored;
        // otherwise only the selected item's id is.
        if (this.TargetDetection(this.unit, this.targetType))
        {
            if (id == null)
                Game.CacheGameArchiveData.ids = this.list.ToArray();
            else
                Game.CacheGameArchiveData.currentItemID = id;
        }
    }

    private void LoadItemDataArchive()
    {
        if (!this.TargetDetection(this.unit, this.targetType))
            return;

        this.isLoadItemDataArchive = true;
        ItemData[] ids = null;
        string currentItemId = null;
        // The world archive takes priority unless the level sets unUseWroldItem; if it gives no
        // item array, the cache archive is used instead.
        if (Game.gli.unUseWroldItem == false && Game.WorldGameArchiveData != null)
        {
            ids = Game.WorldGameArchiveData.ids;
            currentItemId = Game.WorldGameArchiveData.currentItemID;
        }
        if (ids!= null)
        {
            for (int i = 0; i < ids.Length; i++)
            {
                Add(ids[i]);
            }

            this.useWorldItemData = true;
        }
        else
        {
            ids = Game.CacheGameArchiveData.ids;
            currentItemId = Game.CacheGameArchiveData.currentItemID;

            if (ids != null)
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    Add(ids[i]);
                }
            }
        }

        // Restores the saved selection by matching ids in the archived array; Select then resolves
        // it to the held entry that Add created.
        if (currentItemId != null && ids!= null)
        {
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i] != null && ids[i].id == currentItemId)
                {
                    this.Select(ids[i]);
                    break;
                }
            }
        }
        this.isLoadItemDataArchive = false;
    }


    protected override void OnSkillDestroy()
    {
        if (!this.TargetDetection(this.unit, this.targetType))
            return;
        // Writes the list back to the archive it came from: the world archive only when it was
        // loaded from there and world items are still allowed, otherwise the cache.
        if (Game.WorldGameArchiveData != null && this.useWorldItemData && !Game.gli.unUseWroldItem)
            Game.WorldGameArchiveData.ids = this.list.ToArray();
        else
            Game.CacheGameArchiveData.ids = this.list.ToArray();
    }

    [FunctionInfo(Name = "添加物品", Text = "为·添加·")]
    public ItemData Add(ItemData id)
    {
        // A level with Gatd.unGetItem refuses new items, except during the archive replay.
        if (GameData.GetInstance().Gatd.unGetItem && !this.isLoadItemDataArchive)
            return null;

        if (id == null)
            return null;

        // An id already held is merged: its canUseCount grows by the incoming count (2 held plus 3
        // added gives 5), AddOrAccItem and AccItem fire, and the existing entry is returned.
        for (int i = 0; i < this.list.Count; i++)
        {
            if (this.list[i].id == id.id)
            {
                this.list[i].canUseCount += id.canUseCount;

                ItemData.triggerItemData = id;
                this.unit.RunUnitEvnet(UnitEvent.AddOrAccItem);
                this.unit.RunUnitEvnet(UnitEvent.AccItem);
                ItemData.triggerItemData = null;

                this.SetItemGrd();

                this.SaveItemDataArchive(null);
                return this.list[i];
            }
        }

        // A new item is stored as the object returned by Tool.CopyOjbect, and that object, not the
        // argument, is what the rest of this method uses and returns.
        id = (ItemData)Tool.CopyOjbect(id);

        this.list.Add(id);

        if (id.relatedSkills != null)
        {
            for (int i = 0; i < id.relatedSkills.Length; i++)
            {
                // Related skills are created on the unit once per key and bound to it; a null from
                // CreateSkill leaves no entry, so OnUseItem skips that association.
                if(!this.skDic.ContainsKey(GetItemDataSkillKey(id, id.relatedSkills[i])))
                {
                    Skill sk = SkillManager.CreateSkill(this.unit.gameObject, id.relatedSkills[i]);

                    if (sk != null)
                    {
                        sk.SetUnit_Base(this.unit);
                        this.skDic.Add(GetItemDataSkillKey(id, id.relatedSkills[i]), sk);
                    }
                }

            }
        }

        // The first item gained becomes the selection through the setter, so SelectItem fires
        // before AddItem.
        if (this.currentItemData == null)
            this.CurrentItemData = id;

        ItemData.triggerItemData = id;
        this.unit.RunUnitEvnet(UnitEvent.AddOrAccItem);
        this.unit.RunUnitEvnet(UnitEvent.AddItem);
        ItemData.triggerItemData = null;

        // autoUse items are used at once; this can spend the last use and remove the item, yet the
        // method still returns it.
        if (id.autoUse)
            this.OnUseItem(id);

        this.SaveItemDataArchive(null);

        // Sets an achievement value when an item with a specific name is gained under a specific
        // game id.
        if (id.name != null && id.name.Equals("大佬证明") && GameData.GetInstance().gid.id.Equals("10e76f1444bd4b04a97444d2d3843a42"))
        {
            AchievementSystem.GetInstance().SetValue("DaLao", 1);
        }

        return id;
    }
    /// <summary>
    /// 设置物品进度显示UI
    /// </summary>
    private void SetItemGrd()
    {
        // Only the main player's display is managed; a unit with no player also passes this check.
        if (this.player != null && this.player.IsMainPlayer() == false)
            return;
        // With nothing selected, the shared entry is deleted rather than left showing a stale
        // icon.
        if(this.currentItemData == null)
        {
            if(this.grd!=null)
            {
                GameResourceManager.DeleteResourceData(this.grd);
                this.grd = null;
            }
        }
        else
        {
            // Reuses an already registered "CItem" entry if there is one; otherwise it creates and
            // registers a new one.
            if (this.grd == null)
            {
                this.grd = GameResourceManager.GetResourceData("CItem");
                if (this.grd == null)
                {
                    this.grd = new GameResourceData();
                    this.grd.name = "CItem";
                    GameResourceManager.AddResourceData(this.grd);
                }
            }
            this.grd.saveData = false;

            GameResourceManager.SetResourceIcon(this.grd, this.currentItemData.GetSprite());
            GameResourceManager.SetResource(this.grd, this.currentItemData.GetCanUseCount());
            // A negative count value is shown with no number text.
            if (this.grd.value < 0)
                this.grd.valueText = string.Empty;

        }
    }

    [FunctionInfo(Name = "添加物品并使用", Text = "为·添加·并且使用")]
    public void AddAndUse(ItemData id)
    {
        if (id == null)
            return;

        // Uses the held entry that Add returns, which after a merge is the existing stack; if Add
        // refuses the item, OnUseItem receives null and does nothing.
        this.OnUseItem(this.Add(id));
    }


    [FunctionInfo(Name = "持有物品", Text = "·持有·", Type = "R")]
    public bool HoldItem(ItemData id)
    {

        if (this.GetItem(id) != null)
        {
            return true;
        }

        return false;
    }

    [FunctionInfo(Name = "获取当前选择的物品", Text = "从·中获取当前选择的物品", Type = "R")]
    public ItemData GetCurrentItem()
    {
        return this.CurrentItemData;
    }


    [FunctionInfo(Name = "获取物品", Text = "从·中获取·", Type = "R")]
    public ItemData GetItem(ItemData id)
    {
        if (id == null)
            return null;

        return this.GetItem_ID(id.id);
    }

    public ItemData GetItem_ID(string id)
    {

        // Linear scan that returns the first entry whose id string equals the argument, or null;
        // Add's merging keeps ids unique.
        for (int i = 0; i < this.list.Count; i++)
        {
            if (this.list[i].id == id)
            {
                return this.list[i];
            }
        }

        return null;
    }


    [FunctionInfo(Name = "选择物品", Text = "使·选择·")]
    public void Select(ItemData id)
    {
        // Resolves to the held entry by id; an item that is not held sets the selection to null.
        id = this.GetItem(id);
        this.CurrentItemData = id;

        if (ip)
            ip.Select(CurrentItemData);
    }

    [FunctionInfo(Name = "删除物品", Text = "从·中删除·")]
    public void Remove(ItemData id)
    {
        id = this.GetItem(id);

        if (id == null)
            return;

        // The selection moves on before removal so it never points at a removed entry; with one
        // item left it becomes null and the panel closes.
        if (CurrentItemData == id)
            SelectItem_Next();

        this.list.Remove(id);

        // Only the skDic entries are dropped, so a later Add of the same id creates the related
        // skills again.
        if (id.relatedSkills != null)
        {
            for (int i = 0; i < id.relatedSkills.Length; i++)
            {
                if (this.skDic.ContainsKey(GetItemDataSkillKey(id, id.relatedSkills[i])))
                    this.skDic.Remove(GetItemDataSkillKey(id, id.relatedSkills[i]));
            }
        }

    }

    [FunctionInfo(Name = "物品面板是打开的", Text = "·的物品面板是打开的", Type = "R")]
    public bool IsOpenItemPanel()
    {
        if (ip == null)
            return false;

        return true;
    }


    [FunctionInfo(Name = "打开物品面板", Text = "使·开启物品面板")]
    public void OpenItemPanel()
    {
        if(!IsOpenItemPanel())
            this.OpenCloseItem();
    }

    [FunctionInfo(Name = "关闭物品面板", Text = "使·关闭物品面板")]
    public void CloseItemPanel()
    {
        if (IsOpenItemPanel())
            this.OpenCloseItem();
    }

    protected override void AddEvent()
    {
        base.AddEvent();
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
    }

    public override void OnDeath()
    {
        base.OnDeath();

        // Closing the panel on death also releases the key lock and restores axis control.
        if (ip != null)
            OpenCloseItem();
    }
    public override void KeyInput_IgnoreCondition()
    {
        base.KeyInput_IgnoreCondition();

        // While the last input is UseItem and the current item has canCU set, the start handler is
        // run again from this path.
        if (Unit.lastInputControlKey == ControlKey.UseItem)
        {
            if(this.GetCurrentItem() != null && this.GetCurrentItem().canCU)
            {
                this.KeyInputStart_IgnoreCondition();
            }
        }

    }
    public override void KeyInputStart_IgnoreCondition()
    {
        base.KeyInputStart_IgnoreCondition();

        // With no items or a dead unit, no key does anything, including the panel toggle.
        if (this.list.Count <= 0 || this.unit.IsDeath())
        {
            return;
        }

        ControlKey lick = Unit.lastInputControlKey;

        // Branches are tested in order, so if two configured keys are equal, the earlier branch
        // wins.
        if (lick == switchCK)
        {
            this.OpenCloseItem();
        }
        else if (lick == useCK)
        {
            // The use key acts only while the panel is open: it uses the selection when canUse is
            // set and then closes the panel.
            if (ip != null)
            {
                if (this.currentItemData == null ||this.currentItemData.canUse == false)
                    return;

                this.UseCurrentItem();

                this.OpenCloseItem();
            }
        }
        else if (lick == ControlKey.UseItem)
        {
            // This branch compares against ControlKey.UseItem itself and uses the selection
            // whether or not the panel is open, closing it afterwards if it was.
            this.UseCurrentItem();

            if (ip != null)
                this.OpenCloseItem();
        }
    }

    private void OnDisable()
    {
        // Closing on disable restores the unit's key lock and axis control, which would otherwise
        // stay set by this skill.
        CloseItemPanel();
    }

    /// <summary>
    /// Countdown in seconds; when it runs out in OnUpdate the current item is used, and releasing
    /// the use key or calling UseCurrentItem zeroes it.
    /// </summary>
    private float useItemTime;
    public override void OnUpdate()
    {
        base.OnUpdate();

        if(this.useItemTime > 0)
        {
            this.useItemTime -= Time.deltaTime;
            if (this.useItemTime <= 0)
                this.UseCurrentItem();
        }

        // Cooldowns of all held items tick down every frame, selected or not; a value may end
        // slightly below zero, which OnUseItem treats as ready.
        for (int i = 0; i < this.list.Count; i++)
        {
            if(this.list[i].GetCDTime() > 0)
            {
                this.list[i].SetCDTime(this.list[i].GetCDTime() - Time.deltaTime);
            }
        }
    }
    public override void KeyInputEnd_IgnoreCondition()
    {
        base.KeyInputEnd_IgnoreCondition();

        ControlKey lick = Unit.lastInputControlKey;

        if(lick == useCK)
        {
            this.useItemTime = 0;
        }

    }

    private void OpenCloseItem()
    {
        // With no items a closed panel stays closed, but an open one can still be closed.
        if (this.list.Count <= 0 && this.ip == null)
            return;

        // Opening also requires a live, active unit and an unpaused game; otherwise the call does
        // nothing.
        if (this.ip == null && !unit.IsDeath() && Game.IsPause() == false && unit.GetActive())
        {
            this.ip = UI_ItemPanel.Create(this);
            this.ip.E_OnSelectItemFrame += this.OnSelectItemFrame;
            this.ip.Select(this.CurrentItemData);

            // lockKeySkill points at this skill while the panel is open, and axis control stays
            // off until the panel closes.
            this.unit.lockKeySkill = this;

            this.unit.CloseAxisControl();
        }
        else if (this.ip != null)
        {
            // Unsubscribing before Close stops the discarded panel from calling back into this
            // skill.
            this.ip.E_OnSelectItemFrame -= this.OnSelectItemFrame;
            this.ip.Close();
            this.ip = null;

            this.unit.lockKeySkill = null;

            this.unit.OpenAxisControl();

            // Removes the item description added by OnSelectItemFrame.
            if (this.ti != null)
            {
                this.ti.Remove(true);
                this.ti = null;
            }

        }
       
    }

    private void OnSelectItemFrame(UI_ItemFrame itf)
    {
        // Picking a frame changes the selection, replaces the info panel text with the item's name
        // and description, and records the chosen id in the cache archive.
        this.CurrentItemData = itf.id;

        UI_InfoPanel.ClearInfo();
        this.ti = UI_InfoPanel.AddInfo("\n\n<color=yellow>[" + CurrentItemData.name + "]</color>\n" + CurrentItemData.text);

        this.SaveItemDataArchive(itf.id.id);
    }

    UI_InfoPanel.UI_TextInfo ti;
    private Vector2 lastAxis;
    private bool isPressDown = false;
    public override void AxisMotion_IgnoreCondition(Vector2 axis)
    {
        // A released stick clears lastAxis, so pushing the same direction again counts as a new
        // step.
        if(axis == Vector2.zero)
        {
            lastAxis = axis;
            this.isPressDown = false;
            return;
        }

        if (axis.y < 0)
            this.isPressDown = true;

        // Only full deflections count: components below 1 in magnitude are zeroed, and a vector
        // with nothing left is ignored; (0.6, -1) becomes (0, -1).
        if (Mathf.Abs(axis.x) < 1 && Mathf.Abs(axis.y) < 1)
            return;

        if (Mathf.Abs(axis.x) < 1)
            axis.x = 0;

        if (Mathf.Abs(axis.y) < 1)
            axis.y = 0;

        // Repeating the previous direction is ignored, so holding the stick moves the selection
        // only one step.
        if (axis == lastAxis)
            return;

        lastAxis = axis;

        base.AxisMotion_IgnoreCondition(axis);

        if (ip)
            SelectItem_Axis(axis);
    }

    private void SelectItem_Next()
    {
        // Moves to the entry after the current one and wraps to index 0 at the end; with three
        // items and the last one selected, the first becomes selected.
        for (int i = 0; i < list.Count; i++)
        {
            if(list[i] == this.CurrentItemData)
            {
                if(list.Count <=1)
                {
                    this.CurrentItemData = null;
                    break;
                }    

                if (i >= list.Count - 1)
                    this.CurrentItemData = list[0];
                else
                    this.CurrentItemData = list[i+1];
                break;
            }    
        }   
        
        // Keeps an open panel in step with the new selection, closing it when no item is left.
        if(ip)
        {
            if (currentItemData == null)
                this.CloseItemPanel();
            else
                ip.Select(currentItemData);
        }
    }

    public void SelectItem_Axis(Vector2 axis)
    {
        if(ip)
        {
            ip.Select_Offset(axis);
        }
    }

    [FunctionInfo(Name = "使用当前物品", Text = "使·使用当前选择的物品")]
    public void UseCurrentItem()
    {
        if (this.CurrentItemData != null)
        {
            // Zeroing the countdown keeps OnUpdate from using the item a second time.
            this.useItemTime = 0;
            this.OnUseItem(this.CurrentItemData);
        }
    }

    [FunctionInfo(Name = "使用物品", Text = "使·使用·")]
    public void UseItem(ItemData id)
    {
        // Resolves to the held entry by id; an item that is not held becomes null, and nothing is
        // used.
        id = this.GetItem(id);
        this.OnUseItem(id);
    }

    /// <summary>
    /// Non-null only while a related skill's Run is in progress, and then holds the using unit.
    /// </summary>
    public static Unit useItemUnit;
    private UI_FloatingText ft;
    public void OnUseItem(ItemData item)
    {
        // Unknown, unusable or cooling-down items are ignored without a message.
        if (item == null || item.canUse == false || item.GetCDTime() > 0)
            return;

        // A level-wide ban blocks manual use but not autoUse items; the floating text is created
        // once and reused while the field still holds it.
        if(GameData.GetInstance().Gatd.unUseItem && item.autoUse == false)
        {
            if (this.ft == null)
            {
                this.ft = UI_FloatingTextManager.CreateFloatingText(string.Empty, this.unit.transform);
                ft.SetOffset(this.unit.GetSize_Scale(new Vector2(0, 0.5f)));
                ft.SetMove(0, 0.25f);
                ft.Delete_I(1f);
            }
            ft.SetText("<color=red>当前关卡不允许使用道具！</color>");
            return;
        }



        // A zero count blocks use. A negative count passes and is never used up, because only
        // positive counts are decremented below.
        if (item.canUseCount != 0)
        {
            Unit.triggerUnit = this.unit;
            Unit.thisUnit = this.unit;

            // A specific world rule id also flags item use on the game.
            if (Game.gli.loadMode == GameLoadInfo.GameLoadMode.World)
            {
                string ruleId = GameWorld.GetGameWorldID();

                if(ruleId != null && ruleId.Equals("deb1af88-1f9e-47d0-815e-f188f0ddf61d"))
                {
                    Game.isUseItem = true;
                    Game.UserItem();
                }

            }

            bool result = true;

            if (item.useCondition != null)
            {
                result = item.useCondition.CheckingCondition();

                // The failure message is shown only for items without related skills; the
                // related-skill loop below is skipped either way because result is false.
                if(result == false && item.relatedSkills == null)
                {
                    if (this.ft == null)
                    {
                        this.ft = UI_FloatingTextManager.CreateFloatingText(string.Empty, this.unit.transform);
                        ft.SetOffset(this.unit.GetSize_Scale(new Vector2(0, 0.5f)));
                        ft.SetMove(0, 0.25f);
                        ft.Delete_I(1f);
                    }
                    ft.SetText("<color=red>使用道具失败！</color>");
                }
            }

            // An item whose relatedScript is "LevelPortal" opens the level portal panel once its
            // condition passes.
            if(result && item.relatedScript != null && item.relatedScript.Equals("LevelPortal"))
            {
                Game.CreateLevelPortalPanel();
                result = true;
            }    

            // Every created related skill runs, even after one fails; result ends true only if all
            // of them report Skill.isRunSuccess.
            if (result && item.relatedSkills != null)
            {
                for (int i = 0; i < item.relatedSkills.Length; i++)
                {
                    if (this.skDic.ContainsKey(GetItemDataSkillKey(item, item.relatedSkills[i])))
                    {
                        Skill sk = this.skDic[GetItemDataSkillKey(item, item.relatedSkills[i])];
                        // relatedItemData and useItemUnit are set only around Run, so the skill
                        // sees this item and this unit.
                        Skill.relatedItemData = item;
                        useItemUnit = this.unit;
                        sk.Run();
                        useItemUnit = null;
                        Skill.relatedItemData = null;
                        if (result)
                            result = Skill.isRunSuccess;
                    }
                        
                }
            }

            // Any failure returns here, before the action, the UseItem event, the cooldown and the
            // count change, so a failed use costs nothing.
            if (result == false)
                return;

            if (item.useAction != null)
            {
                Unit.triggerUnit = this.unit;
                ItemData.triggerItemData = item;
                item.useAction.Run(null);
                Unit.triggerUnit = null;
                ItemData.triggerItemData = null;
            }


            ItemData.triggerItemData = item;
            this.unit.RunUnitEvnet(UnitEvent.UseItem);
            ItemData.triggerItemData = null;

            // The cooldown restarts on every successful use, whatever the count.
            item.ReCDTime();

            // Example: a count of 1 drops to 0. With useEndDelete the item is removed; otherwise
            // it stays held, but the zero check above blocks further use.
            if (item.canUseCount > 0)
            {
                item.canUseCount--;

                if (item.canUseCount <= 0 && item.useEndDelete)
                    this.Remove(item);

                this.SaveItemDataArchive(null);
            }

            this.SetItemGrd();
        }

    }

}
