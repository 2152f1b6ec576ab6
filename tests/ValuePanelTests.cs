using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The editor's value panels (UI_VarSetPanel and its expanded panels): each opened for its type as VarData.Set
// opens it, used through its view as a player would, confirmed; the callback gets the value.
public class ValuePanelTests
{
    const string Confirm = "click UI_VarSetPanel(Clone)/Confirm";

    // The editor of a new game, started in this process, then the given commands.
    static void Editor(params string[] commands)
    {
        // Every test gets a new data folder and an in-process start, so units placed in one test
        // do not reach another.
        string dir = HostProcess.NewDataFolder();
        EngineLoop.Reset();
        HostProcess.StartInProcess(dir);
        foreach (string c in new[] { "click 游戏编辑器", "step 30", "click 取消" }.Concat(commands)) Host.Run(c);
    }

    // Opens the value panel for a type and initial value, runs the commands and gives what the callback got.
    static object Set(Type type, object init, params string[] commands)
    {
        // The value stays null if the callback never runs, for example when the panel is never
        // confirmed.
        object value = null;
        UI_VarSetPanel.Create(v => value = v, type, init);
        // Two steps run before any command reaches the panel's children.
        foreach (string c in new[] { "step 2" }.Concat(commands)) Host.Run(c);
        return value;
    }

    // The Boolean panel: its True toggle (a view call taking the toggle's value) gives "True"; False, in the same toggle
    // group, turns True off, which gives "False".
    [Fact]
    public void BooleanPanel_TrueAndFalseToggles()
    {
        Editor();
        // Each initial value is the opposite of the expected one, so the result must come from the
        // toggle clicked.
        Assert.Equal("True", Set(typeof(bool), false, "click UI_VarSetPanel_Boolean(Clone)/True", Confirm));
        Assert.Equal("False", Set(typeof(bool), true, "click UI_VarSetPanel_Boolean(Clone)/False", Confirm));
    }

    // Typed fields: a vector joins x,y,z (an emptied field counts 0); a colour reads r,g,b,a (an emptied field counts 255).
    [Fact]
    public void VectorAndColorPanels_JoinTheirFields_FillingEmptyOnes()
    {
        Editor();
        Assert.Equal("1,0,7", Set(typeof(Vector3), new Vector3(1, 2, 3), "type UI_VarSetPanel_Vector(Clone)/Y ", "type UI_VarSetPanel_Vector(Clone)/Z 7", Confirm));
        var cd = (ColorData)Set(typeof(ColorData), new ColorData(255, 0, 0, 255), "type UI_VarSetPanel_Color(Clone)/G 128", "type UI_VarSetPanel_Color(Clone)/B ", Confirm);
        // Red (255,0,0,255) with G set to 128 and B emptied gives 255,128,255,255.
        Assert.Equal(new[] { 255, 128, 255, 255 }, new[] { cd.r, cd.g, cd.b, cd.a });
    }

    // The Enum panel shows an enum's Info names and gives the chosen entry's own name; an EnumValue gives its entry.
    [Fact]
    public void EnumPanel_GivesTheChosenEntry()
    {
        Editor();
        Assert.Equal("CollisionStart", Set(typeof(UnitEvent), UnitEvent.Revive, "click UI_VarSetPanel_Enum(Clone)/Dropdown", "click 碰撞开始", Confirm));
        Assert.Equal(">=", Set(typeof(ComparisonOperator), new ComparisonOperator(), "click UI_VarSetPanel_Enum(Clone)/Dropdown", "click >=", Confirm));
    }

    // Choosing in the scene (UI_VarValueSelectPanel): a unit gives the placed unit's id, a Vector2 the grid point clicked.
    [Fact]
    public void ScenePick_UnitGivesThePlacedUnit_VectorGivesThePoint()
    {
        // A slime is placed at pointer 640 288 and then deselected, so the picks below start with
        // nothing selected.
        Editor("click 史莱姆", "pointer 640 288", "key down Mouse0", "key up Mouse0", "click 取消选择");
        string[] pick = { "click 场景中选择", "pointer 640 256", "key down Mouse0", "key up Mouse0" };
        string slime = UnityEngine.Object.FindObjectsOfType<PlaceUnit>().Single(p => p.pud.GetUnitData().id == "Slime").pud.ID;
        Assert.Equal(slime, Set(typeof(Unit), null, pick.Append(Confirm).ToArray()));
        // The point under pointer 640 256 is given as the string "0,-1.28,".
        Assert.Equal("0,-1.28,", Set(typeof(Vector2), new Vector2(1, 2), pick.Append(Confirm).ToArray()));
        // A unit selected before the pick stays while it is picked: the editor's 删除 then deletes nothing, and returns.
        foreach (string c in new[] { "pointer 640 256", "key down Mouse0", "key up Mouse0" }) Host.Run(c);
        UI_VarSetPanel.Create(v => { }, typeof(Unit), null);
        foreach (string c in new[] { "step 2", "click 常量", "click 场景中选择" }) Host.Run(c);
        Assert.True(GameEditor.GetInstance().pua.lockPlaceUnit);
        // Delete runs on another task with a 10-second limit, so a hang fails the test instead of
        // blocking it.
        Assert.True(System.Threading.Tasks.Task.Run(() => Host.Run("click PlaceUnitArrayControl/Delete")).Wait(10000));
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<PlaceUnit>(), p => p.pud.GetUnitData().id == "Slime");
    }

    // Picks that confirm the panel themselves: a sprite from the sprite panel gives its id, a double click on a unit of
    // the object library (a UnitData value) gives the unit's id.
    [Fact]
    public void SpriteAndLibraryPicks_GiveTheIdAndConfirm()
    {
        Editor();
        // There is no Confirm command here; the sprite panel's Yes confirms the value panel
        // itself.
        Assert.Equal("Spring", Set(typeof(Sprite), null, "click 选择图片", "click 内置/ShrinkButton", "click Spring", "click UI_SpritePanel(Clone)/Yes"));
        // The two identical clicks are the double click.
        Assert.Equal("Slime", Set(typeof(UnitData), null, "click 怪物/ShrinkButton", "click UI_ObjectSelectPanel_New(Clone)/史莱姆", "click UI_ObjectSelectPanel_New(Clone)/史莱姆"));
        // No value panel is left, so both picks closed their panels.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<UI_VarSetPanel>());
    }

    // An array: deleting the selected entry and moving another down give the new order.
    [Fact]
    public void ArrayPanel_DeleteAndMoveDown()
    {
        Editor();
        const string A = "UI_VarSetPanel_Array(Clone)";
        // Starting from [4,5,6], deleting 5 gives [4,6], and Down on 4 gives [6,4].
        var vds = (VarData[])Set(typeof(int[]), new[] { 4, 5, 6 }, $"click {A}/List/Grid/5", $"click {A}/Delete", $"click {A}/List/Grid/4", $"click {A}/Down", Confirm);
        Assert.Equal(new object[] { 6, 4 }, vds.Select(vd => vd.Get(false)));
    }

    // A skill array: a skill picked from the library goes in after the selected one; Up moves the selected one up.
    [Fact]
    public void SkillArrayPanel_AddsAfterTheSelected_AndMovesUp()
    {
        Editor();
        const string S = "UI_VarSetPanel_SkillArray(Clone)";
        // Each added skill goes in after the selected one, giving 弹簧, 冰, 隐藏; Up on 隐藏 then gives
        // 弹簧, 隐藏, 冰.
        var sads = (SkillAssociationData[])Set(typeof(SkillAssociationData[]), new SkillAssociationData[0],
            $"click {S}/Add", "click UI_ObjectSelectPanel_New(Clone)/弹簧", $"click {S}/Add", "click UI_ObjectSelectPanel_New(Clone)/冰",
            $"click {S}/Add", "click UI_ObjectSelectPanel_New(Clone)/隐藏", $"click {S}/Up", Confirm);
        Assert.Equal(new[] { "弹簧", "隐藏", "冰" }, sads.Select(s => s.SD.name));
    }

    // A function array: written new in the panel's function tree, or taken from a trigger (its id).
    [Fact]
    public void FunctionArrayPanel_NewFunctions_OrATrigger()
    {
        Editor();
        var ada = (ActionDataArray)Set(typeof(ActionDataArray), null, "rclick UI_VarSetPanel_FunctionArray(Clone)/Node/Functions/Node/UI_ButtonNode(Clone)/Button",
            "click 添加函数", "type UI_FunctionEditor(Clone)/Search 添加资源", "click UI_FunctionEditor(Clone)/Yes", Confirm);
        Assert.Single(ada.fdArray);
        // The trigger offered is the first one in the new game's data, and the value given back is
        // its id.
        Assert.Equal(GameData.GetInstance().tda.GetAllDataArray<TriggerData>().First().id, Set(typeof(ActionDataArray), null, "click 从触发器中获取",
            "click UI_VarSetPanel_FunctionArray(Clone)/Node/UI_ObjectSelectPanel_New(Clone)/Content/UI_ButtonNode(Clone)/Node/UI_ButtonNode(Clone)/Button", Confirm));
    }

    // An object (a game resource): an attribute set in the panel's attribute editor is kept in the object given back.
    [Fact]
    public void ObjectPanel_KeepsAnAttributeSetInIt()
    {
        Editor();
        // The nested panels are confirmed innermost first: the text box, then 字符串, then 对象.
        var res = (GameResourceData)Set(typeof(GameResourceData), new GameResourceData(), "click UI_VarSetPanel_Object(Clone)/Attributes/名字",
            "click UI_VarSetPanel_Object(Clone)/Attributes/名字", "type UI_TextInputBox/InputField 钻石", "click UI_TextInputBox/Confirm", "click 字符串/Confirm", "click 对象/Confirm");
        Assert.Equal("钻石", res.name);
    }
}
