// The Unity player's part: the "GameEditor_" scene's builder (its root objects, components and wiring).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void GameEditor_()
    {
        Transform canvas = Common();
        Camera cam = Camera.main;
        // The camera sits at z = -10, so sprites and the grid placed on the z = 0 plane are in
        // front of it.
        cam.transform.position = new Vector3(0, 0, -10);
        // The main camera stays inactive until near the end of the method, so the EditorControl
        // added to it later does not run Awake or OnEnable before all of its fields are set.
        cam.gameObject.SetActive(false);
        XTouch.GetInstance();// the pointer's touches (mouse buttons) for placing and the marquee

        // The editor's world objects (built inactive, woken after the interface).
        GameObject root = new GameObject("GameEditor");
        // Components added under this inactive root, such as GameEditor, the marquee tool and the
        // place controls, do not run Awake until the root is activated near the end of the method.
        // By then every field assigned below, including ge.mm, already points at a built object.
        root.SetActive(false);
        GameEditor ge = root.AddComponent<GameEditor>();
        ge.miniMapCamera = new GameObject("MiniMapCamera", typeof(Camera)).GetComponent<Camera>();
        ge.miniMapCamera.transform.SetParent(root.transform, false);
        // The texture is 256 by 256 pixels with a 24-bit depth buffer. This builder only stores it
        // on the editor and does not attach it to the minimap camera.
        ge.miniMapRT = new RenderTexture(256, 256, 24);
        ge.miniMapCamera.gameObject.AddComponent<CameraLockLevel>();// the minimap's camera frames the whole level
        ge.pua = Child(root.transform, "PlaceUnitArray").AddComponent<PlaceUnitArray>();
        // PlaceUnitEditor is a child of the root, not of PlaceUnitArray, and is reached only
        // through pua.pue. The phone control at 461 reads it through that same field.
        ge.pua.pue = Child(root.transform, "PlaceUnitEditor").AddComponent<PlaceUnitEditor>();
        ge.rmt = Child(root.transform, "RectangularMarqueeTool").AddComponent<RectangularMarqueeTool>();
        ge.rmt.frame = Child(ge.rmt.transform, "Frame").transform;
        // The frame gets a SpriteRenderer with no sprite, so nothing is drawn until other code
        // gives it one.
        ge.rmt.frame.gameObject.AddComponent<SpriteRenderer>();
        ge.puc = Child(root.transform, "PlaceUnitControl").AddComponent<PlaceUnitControl>();
        // The place control shares the same PlaceUnitArray instance held by the editor, so a
        // selection made through either one is the same object.
        ge.puc.pua = ge.pua;
        ge.puc.frame = Child(ge.puc.transform, "Frame");
        ge.puc.frame.AddComponent<SpriteRenderer>();
        GameObject pus = Child(ge.puc.transform, "PlaceUnitSprite");
        pus.AddComponent<SpriteRenderer>();
        // As a trigger, the collider reports overlaps without pushing other 2D colliders, so the
        // sprite can be moved over placed units.
        pus.AddComponent<BoxCollider2D>().isTrigger = true;
        ge.puc.placeUnitSprite = pus.AddComponent<PlaceUnitSprite>();
        ge.puc.placeUnitNode = Child(ge.puc.transform, "PlaceUnitNode").transform;

        // The interface.
        UI_GameEditor ui = Add<UI_GameEditor>(canvas, "UI_GameEditor");
        // The tag lets this interface be found by tag. Unity requires the tag to exist in the
        // project's tag list.
        ui.gameObject.tag = "UI_GameEditor";
        Transform u = ui.transform;
        ui.canHideTransfrom = Add<RectTransform>(u, "CanHide");
        ui.bottom = Add<RectTransform>(u, "Bottom");
        Transform top = Add<RectTransform>(u, "Top");
        // Each button's object name builds its path, for example ".../UI_GameEditor/Top/Create".
        // Host's Find matches any path that ends in "/" plus the key, so "click Top/Create"
        // reaches this button.
        ui.createButton = Btn(top, "Create", "新建", ui.CreateGame);
        ui.loadButton = Btn(top, "Load", "载入", ui.LoadGame);
        ui.resettingButton = Btn(top, "Resetting", "重置", ui.ResettingGameWorld);
        // The reset button starts hidden, and only other code can show it.
        ui.resettingButton.gameObject.SetActive(false);
        ui.testButton = Btn(top, "Test", "测试", ui.TestGame);
        ui.CTestButton = Btn(top, "CTest", "继续测试");
        Btn(top, "ObjectEditor", "对象库", ui.OpenObjectEditor);
        Btn(top, "LevelEditor", "关卡设置", ui.OpenLevelEditor);
        // The string passed to Open must equal the name of the child created under the tool's
        // content at 542; renaming either one breaks this button.
        Btn(top, "GameInfo", "游戏信息", () => ui.tool.Open("游戏信息"));
        Btn(top, "Upload", "上传游戏", ui.UploadGame);

        // Placing: the unit list, the place mode and the edit mode.
        ui.pop = Add<UI_PlaceObjectPanel>(u, "PlaceObjectPanel");
        // SelectPanel returns panels with autoSelect off, so neither of these starts with an entry
        // chosen.
        ui.pop.placeObject = SelectPanel(ui.pop.transform, "PlaceObject");
        ui.pop.placeModeSP = SelectPanel(ui.pop.transform, "PlaceMode");
        ui.pu = Add<UI_PlaceUnit>(u, "PlaceUnit");
        ui.pu.editorTypeSP = SelectPanel(ui.pu.transform, "EditorType");
        ui.pu.sizeXIF = Add<InputField>(ui.pu.transform, "SizeX");
        ui.pu.sizeYIF = Add<InputField>(ui.pu.transform, "SizeY");
        ui.pu.rotateIF = Add<InputField>(ui.pu.transform, "Rotate");
        ui.pu.posText = Label(ui.pu.transform, "Pos", "");

        // The selected units' buttons (PlaceUnitArray) and the attribute bar.
        Transform puac = Add<RectTransform>(u, "PlaceUnitArrayControl");
        ui.puac = puac.gameObject;
        // PlaceUnitArray lives in the world under the root, but its buttons are built on the
        // interface. The local copy only shortens the nine assignments that follow.
        PlaceUnitArray pua = ge.pua;
        pua.moveButton = Btn(puac, "Move", "移动");
        pua.deleteButton = Btn(puac, "Delete", "删除");
        pua.copyButton = Btn(puac, "Copy", "复制");
        pua.rotateButton = Btn(puac, "Rotate", "旋转");
        pua.rotateButton2 = Btn(puac, "Rotate2", "反向旋转");
        pua.switchSDMButton = Btn(puac, "SwitchSDM", "平铺");
        pua.flipXButton = Btn(puac, "FlipX", "水平翻转");
        pua.flipYButton = Btn(puac, "FlipY", "垂直翻转");
        pua.editButton = Btn(puac, "Edit", "编辑");

        ui.ap = Add<UI_AttributePanel>(u, "AttributePanel");
        ui.ap.puap = Add<UI_AttributePanel.PlaceUnitAttributePanel>(ui.ap.transform, "PlaceUnitAttribute");
        ui.ap.puap.sp = SelectPanel(ui.ap.puap.transform, "Tabs");
        ui.ap.puap.oae = AttributesEditor(ui.ap.puap.transform, "Attributes");
        ui.ap.puap.sa = SkillArray(ui.ap.puap.transform, "Skills");
        // Both attribute sub-panels start hidden.
        ui.ap.puap.gameObject.SetActive(false);
        ui.ap.pusap = Add<UI_AttributePanel.PlaceUnitSpriteAttributePanel>(ui.ap.transform, "PlaceUnitSpriteAttribute");
        Transform ps = ui.ap.pusap.transform;
        ui.ap.pusap.iconImage = Add<Image>(ps, "Icon");
        ui.ap.pusap.nameText = Label(ps, "Name", "");
        ui.ap.pusap.widthIF = Add<InputField>(ps, "Width");
        ui.ap.pusap.heightIF = Add<InputField>(ps, "Height");
        ui.ap.pusap.rotateButton = Btn(ps, "Rotate", "旋转");
        ui.ap.pusap.flipXButton = Btn(ps, "FlipX", "水平翻转");
        ui.ap.pusap.flipYButton = Btn(ps, "FlipY", "垂直翻转");
        ui.ap.pusap.gameObject.SetActive(false);

        // The selected unit (old panel) and the camera's control.
        ui.spu = Add<UI_SelectPlaceUnit>(u, "SelectPlaceUnit");
        Transform sp = ui.spu.transform;
        ui.spu.iconImage = Add<Image>(sp, "Icon");
        ui.spu.nameText = Label(sp, "Name", "");
        ui.spu.moveButton = Btn(sp, "Move", "移动");
        ui.spu.deleteButton = Btn(sp, "Delete", "删除");
        ui.spu.editButton = Btn(sp, "Edit", "编辑");
        ui.spu.editTypeButton = Btn(sp, "EditType", "编辑类型");
        ui.spu.ea = Add<UI_ExtendedAttributes>(sp, "ExtendedAttributes");
        ui.spu.ea.label = Label(ui.spu.ea.transform, "Label", "");
        ui.spu.ea.grid = Add<RectTransform>(ui.spu.ea.transform, "Grid");
        // EditorControl goes on the still-inactive editor camera, so it wakes at 573 with its pu,
        // spu and grid fields already set.
        ui.ec = cam.gameObject.AddComponent<EditorControl>();
        ui.ec.pu = ui.pu;
        ui.ec.spu = ui.spu;
        GameObject grid = Child(root.transform, "Grid");// the level's grid (a textured quad over the level)
        // The material uses Unity's built-in "Unlit/Transparent" shader, looked up by name at run
        // time.
        grid.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
        ui.ec.grid = grid.transform;

        // The editor attribute bar: grid size (G), background or grid, depth + / - / reset, the cursor's position.
        UI_EditorAttributePanel eap = Add<UI_EditorAttributePanel>(u, "EditorAttributePanel");
        // The position text reads its coordinates from the place control's transform, the object
        // that follows the cursor.
        eap.posTransform = ge.puc.transform;
        eap.posText = Label(eap.transform, "Pos", "坐标：");
        eap.depthText = Label(eap.transform, "Depth", "深度：");
        eap.depthAButton = Btn(eap.transform, "DepthA", "+");
        eap.depthSButton = Btn(eap.transform, "DepthS", "-");
        eap.depthRButton = Btn(eap.transform, "DepthR", "重置");
        eap.gridButton = Btn(eap.transform, "Grid", "网格");
        eap.sceneModeButton = Btn(eap.transform, "SceneMode", "使用背景");

        // The minimap in the bottom right corner: a press or drag on it moves the editor camera there.
        ge.mm = Add<UI_MiniMap>(u, "MiniMap");
        // The minimap is 240 by 160 units and centred at (1140, 100). With Host there is no Button
        // on it, so "click MiniMap" falls back to FindPressable. That sends pointer down and up at
        // the position last set by the pointer command.
        ge.mm.transform.position = new Vector3(1140, 100, 0);
        ((RectTransform)ge.mm.transform).sizeDelta = new Vector2(240, 160);
        ge.mm.WorldCamera = cam;
        // WorldCamera is the editor's view that the minimap moves, and LevelCamera is the camera
        // built at 337 under the root.
        ge.mm.LevelCamera = ge.miniMapCamera;
        ge.mm.displayRangeImage = Add<Image>(ge.mm.transform, "DisplayRange");

        // The phone's touch control (it removes itself on a desktop player): the touch modes 选择/移动/缩放, the held
        // keys (橡皮擦, 无视网格, 指向, 取消选择, 菜单) and the A S D F C Q W E R T keys, and the camera's move area.
        UI_EditorControl_Phone phone = Add<UI_EditorControl_Phone>(u, "PhoneControl");
        phone.ec = ui.ec;
        phone.rmt = ge.rmt;
        phone.pua = ge.pua;
        phone.puc = ge.puc;
        phone.pue = ge.pua.pue;
        phone.pop = ui.pop;
        phone.ap = ui.ap;
        phone.cameraControlSP = SelectPanel(phone.transform, "CameraControl");
        // This overrides the false that SelectPanel sets.
        phone.cameraControlSP.autoSelect = true;// 选择 at the start
        phone.keyControlSP = SelectPanel(phone.transform, "KeyControl");
        phone.keyControlSP.canCancel = true;// a key stays held until its frame is clicked again
        phone.keyControlSP2 = SelectPanel(phone.transform, "KeyControl2");
        phone.keyControlSP2.canCancel = true;
        // UI_EventCallback "Move" is the area whose pointer events drive the camera's movement, as
        // the comment above says.
        phone.moveEC = Add<UI_EventCallback>(phone.transform, "Move");

        // Saving, the level list and settings, the object library, the tool panel (game info) and the rest.
        ui.sgp = Add<UI_SaveGamePanel>(u, "SaveGamePanel");
        ui.sgp.nameIF = Add<InputField>(ui.sgp.transform, "Name");
        ui.sgp.saveButton = Btn(ui.sgp.transform, "Save", "保存游戏");
        ui.sgp.closeButton = Btn(ui.sgp.transform, "Close", "关闭");
        ui.sgp.gameObject.SetActive(false);
        // Three buttons in this scene are named "Save": Top/Save, SaveGamePanel/Save and
        // ObjectAttributesEditor/Save. "click Save" takes whichever one FindObjectsOfType returns
        // first, so a command should use a longer path such as "Top/Save". The label "保存" is also
        // shared by Top/Save and the ObjectAttributesEditor one.
        Btn(top, "Save", "保存", () => ui.sgp.gameObject.SetActive(true));

        ui.lp = Add<UI_LevelPanel>(u, "LevelPanel");
        ui.lp.content = Add<RectTransform>(ui.lp.transform, "Content");
        // The level tree starts with one root node labelled "关卡" under the panel's content.
        ui.lp.rootNode = UI_ButtonNode.Create(ui.lp.content, "关卡");

        ui.lap = Add<UI_LevelAttributePanel>(u, "LevelAttributePanel");
        Transform la = ui.lap.transform;
        ui.lap.nameIF = Add<InputField>(la, "Name");
        ui.lap.leftIF = Add<InputField>(la, "Left");
        ui.lap.rightIF = Add<InputField>(la, "Right");
        ui.lap.upIF = Add<InputField>(la, "Up");
        ui.lap.downIF = Add<InputField>(la, "Down");
        ui.lap.yesButton = Btn(la, "Yes", "确定");
        ui.lap.noButton = Btn(la, "No", "取消");
        ui.lap.gameObject.SetActive(false);

        ui.le = Add<UI_LevelEditor>(u, "LevelEditor");
        ui.le.oae = AttributesEditor(ui.le.transform, "Attributes");
        ui.le.gameObject.SetActive(false);

        ui.oe = Add<UI_ObjectEditor>(u, "ObjectEditor");
        Transform oe = ui.oe.transform;
        ui.oe.sp = SelectPanel(oe, "Types");
        ui.oe.osp = Add<UI_ObjectSelectPanel_New>(oe, "ObjectSelect");
        ui.oe.osp.content = Add<RectTransform>(ui.oe.osp.transform, "Content");
        ui.oe.oae = AttributesEditor(oe, "Attributes");
        ui.oe.oae.autoSave = true;// the library keeps each value as it is set (the panel has no save button)
        ui.oe.skillArraySetPanel = SkillArray(oe, "Skills");
        ui.oe.le = ui.le;
        ui.oe.se = Add<UI_SpriteEditor>(oe, "SpriteEditor");
        ui.oe.se.image = Add<Image>(ui.oe.se.transform, "Image");
        ui.oe.se.infoText = Label(ui.oe.se.transform, "Info", "");
        Btn(ui.oe.se.transform, "OpenSplit", "分割图片", ui.oe.se.OpenSpriteSplit);
        ui.oe.se.splitPanel = Add<RectTransform>(ui.oe.se.transform, "Split").gameObject;
        ui.oe.se.columnIF = Add<InputField>(ui.oe.se.splitPanel.transform, "Column");
        ui.oe.se.rowIF = Add<InputField>(ui.oe.se.splitPanel.transform, "Row");
        ui.oe.se.splitButton = Btn(ui.oe.se.splitPanel.transform, "Split", "分割");
        ui.oe.aue = Add<UI_AudioEditor>(oe, "AudioEditor");
        ui.oe.aue.ap = Add<UI_AudioPlayer>(ui.oe.aue.transform, "Player");
        ui.oe.aue.ap.playTimeText = Label(ui.oe.aue.ap.transform, "PlayTime", "");
        ui.oe.aue.ap.playMaxTimeText = Label(ui.oe.aue.ap.transform, "PlayMaxTime", "");
        ui.oe.aue.ap.playButton = Btn(ui.oe.aue.ap.transform, "Play", "播放");
        ui.oe.aue.ap.playSlider = Add<Slider>(ui.oe.aue.ap.transform, "PlaySlider");
        ui.oe.aue.setButton = Btn(ui.oe.aue.transform, "Set", "设置");
        ui.oe.ae = Add<UI_AnimationEditor>(oe, "AnimationEditor");
        // The Animation editor's grid field takes the RectTransform of the object created for the
        // layout group, not the GridLayoutGroup itself.
        ui.oe.ae.grid = Add<GridLayoutGroup>(ui.oe.ae.transform, "Grid").GetComponent<RectTransform>();
        ui.oe.ae.addButton = Btn(ui.oe.ae.transform, "Add", "添加");
        ui.oe.te = Add<UI_TriggerEditor>(oe, "TriggerEditor");
        ui.oe.te.nameIF = Add<InputField>(ui.oe.te.transform, "Name");
        ui.oe.te.fae = Add<UI_FunctionArrayEditor_New>(ui.oe.te.transform, "Functions");
        ui.oe.te.fae.nodeRt = Add<RectTransform>(ui.oe.te.fae.transform, "Node");
        ui.oe.gameObject.SetActive(false);

        ui.oae = AttributesEditor(u, "ObjectAttributesEditor");
        Btn(ui.oae.transform, "Save", "保存", ui.oae.SaveAndClose);// F11's game attributes, a placed unit's skill values
        UI_Windows oaeWindows = ui.oae.gameObject.AddComponent<UI_Windows>();// its close button (the editor's Awake joins it to Close)
        oaeWindows.closeButton = Btn(ui.oae.transform, "Close", "关闭");
        // An empty array rather than null, so a loop over it runs zero times.
        oaeWindows.scaleControlArray = new UI_ScaleControl[0];
        ui.oae.gameObject.SetActive(false);

        ui.tool = Add<UI_Tool>(u, "Tool");
        ui.tool.content = Add<RectTransform>(ui.tool.transform, "Content");
        ui.tool.closeButton = Btn(ui.tool.transform, "Close", "关闭");
        // The object's name is "游戏信息", which the tool's Open call at 371 looks up.
        ui.gi = Add<UI_GameInfoEditor>(ui.tool.content, "游戏信息");
        Transform gi = ui.gi.transform;
        ui.gi.iconImage = Add<Image>(gi, "Icon");
        ui.gi.miniMapImage = Add<RawImage>(gi, "MiniMap");
        ui.gi.gameNameIF = Add<InputField>(gi, "GameName");
        ui.gi.authorNameIF = Add<InputField>(gi, "AuthorName");
        ui.gi.gameDescribeIF = Add<InputField>(gi, "GameDescribe");
        ui.gi.maxPlayerNumberIF = Add<InputField>(gi, "MaxPlayerNumber");
        foreach (InputField f in new[] { ui.gi.gameNameIF, ui.gi.authorNameIF, ui.gi.gameDescribeIF, ui.gi.maxPlayerNumberIF })
            f.onEndEdit.AddListener(_ => ui.gi.OnInputEnd(f));// the scene's end-edit events
        ui.gi.gameTypeDropdown = Add<Dropdown>(gi, "GameType");
        // Each dropdown's caption is a Text child named "Label" that starts empty.
        ui.gi.gameTypeDropdown.captionText = Label(ui.gi.gameTypeDropdown.transform, "Label", "");
        ui.gi.gameDifficultyDropdown = Add<Dropdown>(gi, "GameDifficulty");
        ui.gi.gameDifficultyDropdown.captionText = Label(ui.gi.gameDifficultyDropdown.transform, "Label", "");
        ui.gi.starGrid = Add<RectTransform>(gi, "StarGrid");
        ui.gi.useDefIconButton = Btn(gi, "UseDefIcon", "默认图标");
        ui.gi.otherSettingsButton = Btn(gi, "OtherSettings", "其它设置");
        ui.tool.gameObject.SetActive(false);

        ui.pp = Add<UI_PathPanel>(u, "PathPanel");
        ui.hip = Add<UI_HelpInfoPanel>(u, "HelpInfoPanel");
        ScrollRect hipScroll = Add<ScrollRect>(ui.hip.transform, "Scroll");
        ui.hip.grid = Add<GridLayoutGroup>(hipScroll.transform, "Grid");
        hipScroll.viewport = ui.hip.grid.GetComponent<RectTransform>();

        UI_Aikesi ak = Add<UI_Aikesi>(u, "UI_Aikesi");
        ak.bubble = Add<Image>(ak.transform, "Bubble").gameObject;
        // The bubble image doubles as a button, so the click area is the bubble itself.
        ak.bubbleButton = ak.bubble.AddComponent<Button>();
        ak.text = Label(ak.bubble.transform, "Text", "");

        // These three activations run in order. The interface wakes first, then the editor camera
        // with its EditorControl, and last the world root with GameEditor and its children, by
        // which time all their cross-links exist.
        canvas.gameObject.SetActive(true);
        cam.gameObject.SetActive(true);
        root.SetActive(true);
    }

    /// <summary>
    /// Creates a plain GameObject with an ordinary Transform, not a RectTransform. Because
    /// worldPositionStays is false, it keeps zero local position, rotation and unit scale, so it
    /// sits at its parent's origin.
    /// </summary>
    static GameObject Child(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Builds a select panel with a "Grid" child as its grid and autoSelect off. Callers that want
    /// a first entry chosen, such as CameraControl at 465, set autoSelect back to true afterwards.
    /// </summary>
    static UI_SelectPanel SelectPanel(Transform parent, string name)
    {
        UI_SelectPanel sp = Add<UI_SelectPanel>(parent, name);
        sp.grid = Add<GridLayoutGroup>(sp.transform, "Grid");
        sp.autoSelect = false;
        return sp;
    }

    /// <summary>
    /// The same "Content" RectTransform serves as both rootNodeRt and grid, so the editor's rows
    /// and its root node share one parent.
    /// </summary>
    static UI_ObjectAttributesEditor AttributesEditor(Transform parent, string name)
    {
        UI_ObjectAttributesEditor oae = Add<UI_ObjectAttributesEditor>(parent, name);
        oae.rootNodeRt = Add<RectTransform>(oae.transform, "Content");
        oae.grid = oae.rootNodeRt;
        return oae;
    }

    /// <summary>
    /// Builds a skill list as a "List" select panel plus five buttons: add, delete, revise, move up
    /// and move down. It is used for a placed unit's Skills tab at 403 and for the object library
    /// at 506.
    /// </summary>
    static UI_VarSetExpandedPanel_SkillArray SkillArray(Transform parent, string name)
    {
        UI_VarSetExpandedPanel_SkillArray sa = Add<UI_VarSetExpandedPanel_SkillArray>(parent, name);
        sa.sp = SelectPanel(sa.transform, "List");
        sa.addButton = Btn(sa.transform, "Add", "增加");
        sa.deleteButton = Btn(sa.transform, "Delete", "删除");
        sa.reviseButton = Btn(sa.transform, "Revise", "修改");
        sa.upMoveButton = Btn(sa.transform, "Up", "上移");
        sa.downMoveButton = Btn(sa.transform, "Down", "下移");
        return sa;
    }
}
