/*
 * Runs step-by-step guided tutorials for a game editor, started by name through Run, where each
 * nested tutorial class drives its own prompt sequence. Constructing a tutorial starts it, because
 * the base constructor calls the virtual Run before the subclass constructor body. Each step
 * subscribes the next handler to editor or UI events and unsubscribes the finished one, so the
 * instance is never stored and stays reachable only through those subscriptions. Prompts go
 * through a shared text-content object tc that later steps rewrite and resubmit via
 * SetTextContent. Move ends by starting CreateUnit, and most other tutorials finish with
 * EndTutorial.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditorTutorial
{
	public EditorTutorial()
	{
	}

	/// <summary>
	/// Compares name with the nested classes' type names, so it must match a class name exactly; an
	/// unknown name or null starts nothing. The new instance is discarded because its constructor
	/// has already started the tutorial.
	/// </summary>
	public static void Run(string name)
	{
		if (name == typeof(Move).Name)
			new Move();
		else if (name == typeof(CreateUnit).Name)
			new CreateUnit();
		else if (name == typeof(MoveUnit).Name)
			new MoveUnit();
		else if (name == typeof(Delete).Name)
			new Delete();
		else if (name == typeof(Rotate).Name)
			new Rotate();
		else if (name == typeof(Pointer).Name)
			new Pointer();
		else if (name == typeof(Skill).Name)
			new Skill();
		else if (name == typeof(Depth).Name)
			new Depth();
		else if (name == typeof(Path).Name)
			new Path();
	}

	public class EditorTutorialData
	{
		public const string KEY = "[EditorTutorialData]";

		public Dictionary<string, bool> dic = new Dictionary<string, bool>();

		/// <summary>
		/// After this call the id is always mapped to true, whether or not it was present before,
		/// so adding a duplicate has no effect.
		/// </summary>
		public void Add(GameData gd)
		{
			if (!dic.ContainsKey(gd.egid.id))
				dic.Add(gd.egid.id, true);
			dic[gd.egid.id] = true;
		}

		/// <summary>
		/// Reports only whether the id was ever added; the stored bool is not read. A null gd
		/// counts as not seen.
		/// </summary>
		public bool Get(GameData gd)
		{
			if (gd == null)
				return false;
			return dic.ContainsKey(gd.egid.id);
		}
	}

	public class EditorTutorial_Root
	{
		/// <summary>
		/// Current prompt shown by UI_Aikesi; subclasses replace it with each AddTextContent and
		/// edit it in place between steps.
		/// </summary>
		public UI_Aikesi.TextContent tc;

		public XTween xt;

		public Canvas c;

		public UI_Panel panel;

		protected static string editorTutorialLabel = "编辑器教程";

		/// <summary>
		/// Run is virtual, so this call reaches the subclass override before the subclass
		/// constructor body runs; subclass field initializers have already run by then.
		/// </summary>
		public EditorTutorial_Root()
		{
			Run();
		}

		public virtual void Run()
		{

		}

		public UI_Panel CreateTutorialPanel()
		{
			// Full-screen panel created with no parent, stored in panel so DeleteTutorialPanel can
			// remove it; SetHighlight raises chosen objects above it.
			panel = UI_Panel.Create(null, UI_Panel.PanelMode.Fill);
			return panel;
		}

		public void DeleteTutorialPanel()
		{
			// A destroyed or never-created panel tests false here, so calling this twice or with
			// no panel does nothing.
			if (panel)
				GameObject.Destroy(panel.gameObject);
		}

		/// <summary>
		/// 创建UI引起注意的动画
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="range">Range.</param>
		public XTween CreateTutorialXTween(GameObject obj, float range = 0.015f)
		{
			// Scale key points at times 0, 0.5 and 1 are 1, 1-range and 1, so with the default
			// 0.015 the object shrinks to 0.985 mid-cycle and back, looping until
			// EndTutorialXTween.
			XTween xt = XTween.Create(obj);
			xt.AddAnimationCurve("Scale", 1, new XTween.TV[] { new XTween.TV(0, 1), new XTween.TV(0.5f, 1 - range), new XTween.TV(1, 1) });
			xt.isLoop = true;
			return xt;
		}

		/// <summary>
		/// 取消UI引起注意的动画
		/// </summary>
		/// <param name="xt">Xt.</param>
		public void EndTutorialXTween(XTween xt)
		{
			if (xt)
			{
				// Looping is cleared before End so the animation does not restart.
				xt.isLoop = false;
				xt.End();
			}
		}

		/// <summary>
		/// 设置物体高亮
		/// </summary>
		/// <param name="obj">Object.</param>
		public void SetHighlight(GameObject obj)
		{
			// A Canvas with overrideSorting and sortingOrder 1 draws the object above UI on the
			// default order 0, such as the tutorial panel.
			Canvas c = obj.GetComponent<Canvas>();
			if (c == null)
				c = obj.AddComponent<Canvas>();
			c.overrideSorting = true;
			c.sortingOrder = 1;
			// The separate Canvas needs its own GraphicRaycaster, or clicks on the highlighted
			// object would not be received.
			GraphicRaycaster gr = obj.GetComponent<GraphicRaycaster>();
			if (gr == null)
				gr = obj.AddComponent<GraphicRaycaster>();
		}

		/// <summary>
		/// 设置物体取消高亮
		/// </summary>
		/// <param name="obj">Object.</param>
		public void EndHighlight(GameObject obj)
		{
			// Removes any Canvas and GraphicRaycaster on the object, including ones it had before
			// SetHighlight.
			Canvas c = obj.GetComponent<Canvas>();
			if (c)
				GameObject.Destroy(c);
			GraphicRaycaster gr = obj.GetComponent<GraphicRaycaster>();
			if (gr)
				GameObject.Destroy(gr);
		}

		/// <summary>
		/// 可进入实验
		/// </summary>
		public void EndTutorial()
		{
			// Adds an entry to the editor's hip list with a label key and a content key.
			UI_GameEditor.GetInstance().hip.Add("@<ET_ReHelpLabel>", "@<ET_ReHelp>");
		}
	}

	/// <summary>
	/// 移动相机
	/// </summary>
	public class Move : EditorTutorial_Root
	{
		public Move()
		{

		}

		public override void Run()
		{
			// The prompt sequence begins only when the info box is closed; the bottom bar is
			// hidden at scale zero until CreateUnit restores it.
			UI_InfoBox.Create(editorTutorialLabel, "@<Move_Run>").E_OnClose += MoveStart;
			UI_GameEditor.GetInstance().bottom.localScale = Vector2.zero;
		}

		private void MoveStart()
		{
			// A showTime of -1 is passed here; MoveStay treats a value of 0 or below as the first
			// camera move.
			tc = UI_Aikesi.Instance.AddTextContent("@<Move_Move>", -1f, false);
			UI_GameEditor.GetInstance().ec.E_OnCameraMove += MoveStay;
			DeleteTutorialPanel();
		}

		/// <summary>
		/// Every camera move resets the countdown to 0.5, so the prompt ends 0.5 after the last
		/// move. The end handler is attached only on the first move, while showTime is still -1, so
		/// MoveEnd is not subscribed more than once.
		/// </summary>
		private void MoveStay()
		{
			if (tc.showTime <= 0)
				tc.E_OnEnd += MoveEnd;
			tc.showTime = 0.5f;
			tc.showTime_ = 0;
		}

		private void MoveEnd()
		{
			tc = UI_Aikesi.Instance.AddTextContent("@<Move_Scale>", -1f, false);
			UI_GameEditor.GetInstance().ec.E_OnCameraScale += ScaleStay;
			UI_GameEditor.GetInstance().ec.E_OnCameraMove -= MoveStay;
		}

		/// <summary>
		/// Same restartable countdown as MoveStay, for zoom gestures.
		/// </summary>
		private void ScaleStay()
		{
			if (tc.showTime <= 0)
				tc.E_OnEnd += ScaleEnd;
			tc.showTime = 0.5f;
			tc.showTime_ = 0;
		}

		private void ScaleEnd()
		{
			// Chains directly into the next tutorial by class name.
			EditorTutorial.Run("CreateUnit");
			UI_GameEditor.GetInstance().ec.E_OnCameraScale -= ScaleStay;
		}
	}

	/// <summary>
	/// 创建UI
	/// </summary>
	public class CreateUnit : EditorTutorial_Root
	{
		/// <summary>
		/// Fill panel parented to the bottom bar while the object picker is highlighted; removed in
		/// PlaceStart.
		/// </summary>
		public UI_Panel bottomPanel;

		public CreateUnit()
		{

		}

		public override void Run()
		{
			UI_Aikesi.Instance.AddTextContent("@<CreateUnit_Run>", -1f, true).E_OnEnd += SelectObject;
			UI_GameEditor.GetInstance().bottom.localScale = Vector2.one;
			bottomPanel = UI_Panel.Create(UI_GameEditor.GetInstance().bottom.transform, UI_Panel.PanelMode.Fill);
		}

		private void SelectObject_Early()
		{
		}

		private void SelectObject()
		{
			tc = UI_Aikesi.Instance.AddTextContent("@<CreateUnit_SelectObject>", -1f, false);
			// Preselects item 100 in the placeObject picker before waiting for a selection.
			UI_GameEditor.GetInstance().pop.placeObject.Select(100);
			UI_GameEditor.GetInstance().pop.placeObject.E_OnSelect += PlaceStart;

			xt = CreateTutorialXTween(UI_GameEditor.GetInstance().pop.placeObject.gameObject);
			CreateTutorialPanel();
			// Highlighting lifts the picker above the full-screen panel created just before it,
			// leaving it as the only element that draws on top.
			SetHighlight(UI_GameEditor.GetInstance().pop.placeObject.gameObject);
		}

		private void PlaceStart(UI_SelectFrame sf)
		{
			tc.content = "@<CreateUnit_PlaceStart>";
			UI_Aikesi.Instance.SetTextContent(tc);
			UI_GameEditor.GetInstance().pop.placeObject.E_OnSelect -= PlaceStart;
			PlaceUnitManager.E_OnCreatePlaceUnitEnd += PlaceEnd;
			// From now on, each picker change updates the prompt; a selection with no object
			// returns to the selection prompt.
			UI_GameEditor.GetInstance().pop.placeObject.E_OnSelect += ReSelectObject;
			EndTutorialXTween(xt);
			DeleteTutorialPanel();
			// Uses the tween's GameObject to remove the highlight set on the picker in
			// SelectObject.
			EndHighlight(xt.gameObject);
			if (bottomPanel)
				GameObject.Destroy(bottomPanel.gameObject);
		}

		private void ReSelectObject(UI_SelectFrame sf)
		{
			if (sf.obj == null)
			{
				tc.content = "@<CreateUnit_SelectObject>";
				UI_Aikesi.Instance.SetTextContent(tc);
			}
			else
			{
				tc.content = "@<CreateUnit_PlaceStart>";
				UI_Aikesi.Instance.SetTextContent(tc);
			}
		}

		private void PlaceEnd(PlaceUnit[] pu)
		{
			// Gives the placement prompt 0.5 more before ReturnGame runs from its end event.
			tc.showTime = 0.5f;
			tc.E_OnEnd += ReturnGame;
			PlaceUnitManager.E_OnCreatePlaceUnitEnd -= PlaceEnd;
			UI_GameEditor.GetInstance().pop.placeObject.E_OnSelect -= ReSelectObject;
		}

		private void ReturnGame()
		{
			// Unsubscribed first because tc is reused, and its next end must not rerun this step.
			tc.E_OnEnd -= ReturnGame;
			tc.content = "@<CreateUnit_PlaceEnd>";
			tc.showTime = -1;
			UI_Aikesi.Instance.SetTextContent(tc);

			// A stronger pulse, dipping to 0.85, on the test button; the tween is not stored, so
			// this tutorial never stops it.
			CreateTutorialXTween(UI_GameEditor.GetInstance().testButton.gameObject, 0.15f);

			EndTutorial();
		}
	}

	/// <summary>
	/// 移动物体引导
	/// </summary>
	public class MoveUnit : EditorTutorial_Root
	{
		public MoveUnit()
		{

		}

		public override void Run()
		{
			UI_InfoBox.Create(editorTutorialLabel, "@<MoveUnit_Run>").E_OnClose += SelectObjectStart;
			UI_GameEditor.GetInstance().bottom.localScale = Vector2.zero;
		}

		public void SelectObjectStart()
		{
			tc = UI_Aikesi.Instance.AddTextContent("@<MoveUnit_SelectObjectStart>", -1f, false);
			// Waits for units to be selected in the editor.
			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd += SelectObject;
		}

		public void SelectObject(PlaceUnit[] pua)
		{
			tc.content = "@<MoveUnit_SelectObject>";
			UI_Aikesi.Instance.SetTextContent(tc);
			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd -= SelectObject;
			// Moving can finish through either pua or pua.pue; both feed MoveEnd, which removes
			// both so it runs once.
			GameEditor.GetInstance().pua.E_OnMoveEnd += MoveEnd;
			GameEditor.GetInstance().pua.pue.E_OnMoveEnd += MoveEnd;
		}

		public void MoveEnd()
		{
			GameEditor.GetInstance().pua.E_OnMoveEnd -= MoveEnd;
			GameEditor.GetInstance().pua.pue.E_OnMoveEnd -= MoveEnd;
			tc.content = "@<ET_End>";
			UI_Aikesi.Instance.SetTextContent(tc);

			EndTutorial();
		}
	}

	/// <summary>
	/// 删除物体引导
	/// </summary>
	public class Delete : EditorTutorial_Root
	{
		public Delete()
		{

		}

		public override void Run()
		{
			UI_InfoBox.Create(editorTutorialLabel, "@<Delete_Run>").E_OnClose += DeleteExplain;
		}

		private void DeleteExplain()
		{
			tc = UI_Aikesi.Instance.AddTextContent("@<Delete_Explain>", -1f, false);
			// Same preselection of item 100 as in CreateUnit.
			UI_GameEditor.GetInstance().pop.placeObject.Select(100);

			// Two ways to reach the next prompt: selecting placed units, or choosing an object in
			// the picker. Whichever handler fires first removes both.
			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd += DeleteStart_1;
			UI_GameEditor.GetInstance().pop.placeObject.E_OnSelect += DeleteStart_2;
			PlaceUnitManager.E_OnDeletePlaceUnitEnd += DeleteEnd;
			GameEditor.GetInstance().pua.E_OnCancelSelect += OnCancelSelect;
			// Subscribed after DeleteStart_2, so when the picker reports no object, DeleteStart_2
			// unsubscribes and returns, then OnCancelSelect_2 re-arms both routes through
			// OnCancelSelect.
			UI_GameEditor.GetInstance().pop.placeObject.E_OnSelect += OnCancelSelect_2;
		}

		private void DeleteStart_1(PlaceUnit[] pus)
		{
			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd -= DeleteStart_1;
			UI_GameEditor.GetInstance().pop.placeObject.E_OnSelect -= DeleteStart_2;
			tc.content = "@<Delete_1>";
			UI_Aikesi.Instance.SetTextContent(tc);
		}

		private void DeleteStart_2(UI_SelectFrame sf)
		{
			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd -= DeleteStart_1;
			UI_GameEditor.GetInstance().pop.placeObject.E_OnSelect -= DeleteStart_2;
			if (sf.obj == null)
				return;
			tc.content = "@<Delete_2>";
			UI_Aikesi.Instance.SetTextContent(tc);
		}

		/// <summary>
		/// Deselecting resets the prompt and re-arms both routes into the next step.
		/// </summary>
		private void OnCancelSelect()
		{
			tc.content = "@<Delete_Explain>";
			UI_Aikesi.Instance.SetTextContent(tc);

			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd += DeleteStart_1;
			UI_GameEditor.GetInstance().pop.placeObject.E_OnSelect += DeleteStart_2;
		}

		private void OnCancelSelect_2(UI_SelectFrame sf)
		{
			if (sf.obj == null)
				OnCancelSelect();
		}

		/// <summary>
		/// A completed deletion ends the tutorial; the cancel listeners are removed here.
		/// </summary>
		private void DeleteEnd(PlaceUnit[] pus)
		{
			GameEditor.GetInstance().pua.E_OnCancelSelect -= OnCancelSelect;
			UI_GameEditor.GetInstance().pop.placeObject.E_OnSelect -= OnCancelSelect_2;
			PlaceUnitManager.E_OnDeletePlaceUnitEnd -= DeleteEnd;
			tc.content = "@<ET_End>";
			UI_Aikesi.Instance.SetTextContent(tc);

			EndTutorial();
		}
	}


	/// <summary>
	/// 旋转物体引导
	/// </summary>
	public class Rotate : EditorTutorial_Root
	{
		public Rotate()
		{

		}

		public override void Run()
		{
			UI_InfoBox.Create(editorTutorialLabel, "@<Rotate_Run>").E_OnClose += RotateExplain;
			UI_GameEditor.GetInstance().bottom.localScale = Vector2.zero;
		}

		private void RotateExplain()
		{
			tc = UI_Aikesi.Instance.AddTextContent("@<Rotate_Explain>", -1f, false);

			// Selecting units advances to the rotate prompt, and deselecting re-arms this step
			// until a rotation finishes.
			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd += RotateStart;
			GameEditor.GetInstance().pua.E_OnCancelSelect += OnCancelSelect;
		}

		private void RotateStart(PlaceUnit[] pus)
		{
			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd -= RotateStart;
			tc.content = "@<Rotate>";
			UI_Aikesi.Instance.SetTextContent(tc);

			GameEditor.GetInstance().pua.E_OnRotatePlaceUnitEnd += RotateEnd;
		}

		private void OnCancelSelect()
		{
			tc.content = "@<Rotate_Explain>";
			UI_Aikesi.Instance.SetTextContent(tc);

			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd += RotateStart;
		}

		private void RotateEnd(PlaceUnit[] pus)
		{
			GameEditor.GetInstance().pua.E_OnCancelSelect -= OnCancelSelect;
			GameEditor.GetInstance().pua.E_OnRotatePlaceUnitEnd -= RotateEnd;
			tc.content = "@<ET_End>";
			UI_Aikesi.Instance.SetTextContent(tc);

			EndTutorial();
		}
	}

	/// <summary>
	/// 设置目标点引导
	/// </summary>
	public class Pointer : EditorTutorial_Root
	{
		/// <summary>
		/// Units whose pointer events End listens to, kept so those handlers can be removed on
		/// cancel or finish.
		/// </summary>
		private PlaceUnit[] pua;

		public Pointer()
		{

		}

		public override void Run()
		{
			UI_InfoBox.Create(editorTutorialLabel, "@<Pointer_Run>").E_OnClose += SelectObject;
			UI_GameEditor.GetInstance().hip.Add("@<ET_PointerHelpLabel>", "@<ET_PointerHelp>");
		}

		private void SelectObject()
		{
			tc = UI_Aikesi.Instance.AddTextContent("@<Pointer_SelectObject>", -1f, false);

			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd += SetStart;
			GameEditor.GetInstance().pua.E_OnCancelSelect += OnCancelSelect;
		}

		/// <summary>
		/// The parameter shadows the field, hence this.pua. Setting a pointer on any selected unit
		/// finishes the tutorial.
		/// </summary>
		private void SetStart(PlaceUnit[] pua)
		{
			tc.content = "@<Pointer_SetStart>";
			UI_Aikesi.Instance.SetTextContent(tc);

			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd -= SetStart;

			for (int i = 0; i < pua.Length; i++)
				pua[i].pud.E_OnSetPointer += End;
			this.pua = pua;
		}

		/// <summary>
		/// Detaches from the previously selected units and waits for a new selection.
		/// </summary>
		private void OnCancelSelect()
		{
			tc.content = "@<Pointer_SelectObject>";
			UI_Aikesi.Instance.SetTextContent(tc);

			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd += SetStart;
			if (pua != null)
				for (int i = 0; i < pua.Length; i++)
					pua[i].pud.E_OnSetPointer -= End;
			pua = null;
		}

		private void End(System.Object obj)
		{
			GameEditor.GetInstance().pua.E_OnCancelSelect -= OnCancelSelect;

			tc.content = "@<ET_End>";
			UI_Aikesi.Instance.SetTextContent(tc);

			if (pua != null)
				for (int i = 0; i < pua.Length; i++)
					pua[i].pud.E_OnSetPointer -= End;
			pua = null;
		}
	}

	/// <summary>
	/// 设置技能引导
	/// </summary>
	public class Skill : EditorTutorial_Root
	{
		public Skill()
		{

		}

		public override void Run()
		{
			UI_InfoBox.Create(editorTutorialLabel, "@<Skill_Run>").E_OnClose += SelectObject;
			UI_GameEditor.GetInstance().hip.Add("@<ET_SkillHelpLabel>", "@<ET_SkillHelp>");

			// These attribute-panel listeners are attached at once, before the info box is closed;
			// adding or deleting a skill ends the tutorial.
			UI_GameEditor.GetInstance().ap.puap.sp.E_OnSelect += SelectPlaceUnitAttributeType;
			UI_GameEditor.GetInstance().ap.puap.sa.E_OnAddSkill += OnADSkill;
			UI_GameEditor.GetInstance().ap.puap.sa.E_OnDeleteSkill += OnADSkill;
		}

		private void SelectObject()
		{
			tc = UI_Aikesi.Instance.AddTextContent("@<Skill_SelectObject>", -1f, false);
			UI_Aikesi.Instance.SetTextContent(tc);

			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd += SelectSkillPanel;
			GameEditor.GetInstance().pua.E_OnCancelSelect += OnCancelSelect;
		}

		private void SelectSkillPanel(PlaceUnit[] pus)
		{
			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd -= SelectSkillPanel;
			// Runs the panel check against the currently selected attribute frame, so the prompt
			// fits whatever panel is already open.
			SelectPlaceUnitAttributeType(UI_GameEditor.GetInstance().ap.puap.sp.GetCurrentSelectFrame());
		}

		private void OnCancelSelect()
		{
			tc.content = "@<Skill_SelectObject>";
			UI_Aikesi.Instance.SetTextContent(tc);

			GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd += SelectSkillPanel;
		}

		private void SelectPlaceUnitAttributeType(UI_SelectFrame sf)
		{
			// Frame index 1 gets the skill prompt, and any other frame asks the user to switch
			// panels.
			if (UI_GameEditor.GetInstance().ap.puap.sp.GetSelectFrameIndex(sf) != 1)
			{
				tc.content = "@<Skill_SelectSkillPanel>";
				UI_Aikesi.Instance.SetTextContent(tc);
			}
			else
			{
				tc.content = "@<Skill_ADSkill>";
				UI_Aikesi.Instance.SetTextContent(tc);
			}
		}

		private void OnADSkill(SkillData sd)
		{
			tc.content = "@<ET_End>";
			UI_Aikesi.Instance.SetTextContent(tc);

			EndTutorial();

			UI_GameEditor.GetInstance().ap.puap.sp.E_OnSelect -= SelectPlaceUnitAttributeType;
			UI_GameEditor.GetInstance().ap.puap.sa.E_OnAddSkill -= OnADSkill;
			UI_GameEditor.GetInstance().ap.puap.sa.E_OnDeleteSkill -= OnADSkill;
			GameEditor.GetInstance().pua.E_OnCancelSelect -= OnCancelSelect;
		}
	}

	/// <summary>
	/// 设置深度引导
	/// </summary>
	public class Depth : EditorTutorial_Root
	{
		public Depth()
		{

		}

		public override void Run()
		{
			// The base Run is empty; the call has no effect.
			base.Run();

			UI_InfoBox.Create(editorTutorialLabel, "@<Depth_Run>").E_OnClose += SetDepthStart;
			UI_GameEditor.GetInstance().hip.Add("@<ET_DepthHelpLabel>", "@<ET_DepthHelp>");
		}

		private void SetDepthStart()
		{
			EventManager.GetInstance().E_OnSetDepth_ += SetDepth;
			tc = UI_Aikesi.Instance.AddTextContent("@<Depth_SetStart>", -1f, false);
			PlaceUnitManager.E_OnDeletePlaceUnitEnd += DeleteObject;
		}

		private void SetDepth(float depth)
		{
			// A depth of exactly 1 switches to the delete prompt; any other value shows the depth
			// prompt. Any deletion then finishes.
			if (depth == 1)
			{
				tc.content = "@<Depth_DeleteObject>";
				UI_Aikesi.Instance.SetTextContent(tc);
			}
			else
			{
				tc.content = "@<Depth_Set>";
				UI_Aikesi.Instance.SetTextContent(tc);
			}
		}

		private void DeleteObject(PlaceUnit[] pus)
		{
			tc.content = "@<ET_End>";
			UI_Aikesi.Instance.SetTextContent(tc);

			PlaceUnitManager.E_OnDeletePlaceUnitEnd -= DeleteObject;
			EventManager.GetInstance().E_OnSetDepth_ -= SetDepth;
		}
	}

	/// <summary>
	/// 设置途径点引导
	/// </summary>
	public class Path : EditorTutorial_Root
	{
		private PlaceUnit[] pua;
		/// <summary>
		/// Accumulates every unit created after the path type is chosen, across separate creation
		/// events.
		/// </summary>
		private List<PlaceUnit> puList = new List<PlaceUnit>();

		private bool isSetPathEnd;
		/// <summary>
		/// Counts pointer events once counting begins; only whether it reaches 1 is checked.
		/// </summary>
		private int pointerCount;

		public Path()
		{

		}

		public override void Run()
		{
			base.Run();

			UI_InfoBox.Create(editorTutorialLabel, "@<Path_Run>").E_OnClose += SelectPath;
			UI_GameEditor.GetInstance().hip.Add("@<ET_PathHelpLabel>", "@<ET_PathHelp>");
		}

		private void SelectPath()
		{
			tc = UI_Aikesi.Instance.AddTextContent("@<Path_Select>", -1f, false);
			UI_GameEditor.GetInstance().pop.E_OnSelectUnitData += SelectPathEnd;
		}

		private void SelectPathEnd(UnitData ud)
		{
			tc.Content = "@<Path_Place>";
			UI_GameEditor.GetInstance().pop.E_OnSelectUnitData -= SelectPathEnd;

			// Placement events are counted only after a unit type is chosen in the picker.
			PlaceUnitManager.E_OnCreatePlaceUnitEnd += PlacePath;
		}

		private void PlacePath(PlaceUnit[] pua)
		{
			for (int i = 0; i < pua.Length; i++)
				puList.Add(pua[i]);

			// Advances once 3 or more units exist in total; placing 1, 1, then 1 advances on the
			// third event, and placing 3 at once advances immediately.
			if (puList.Count >= 3)
			{
				tc.Content = "@<Path_Pointer>";
				isSetPathEnd = true;
				// Units that already have a pointer count at once, because isSetPathEnd is already
				// true, so SetPointer finishes the tutorial during this loop.
				for (int j = 0; j < puList.Count; j++)
				{
					if (puList[j].pud.GetPointer() != null)
						SetPointer(puList[j].pud.GetPointer());
				}

				PlaceUnitManager.E_OnCreatePlaceUnitEnd -= PlacePath;
				GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd += SelectObject;
				GameEditor.GetInstance().pua.E_OnCancelSelect += CancelSelect;
			}
		}

		/// <summary>
		/// Listens for pointer changes on the selected units; the array is kept so CancelSelect or
		/// SetPointer can detach.
		/// </summary>
		private void SelectObject(PlaceUnit[] pua)
		{
			this.pua = pua;
			for (int i = 0; i < pua.Length; i++)
				pua[i].pud.E_OnSetPointer += SetPointer;
		}

		private void CancelSelect()
		{
			if (pua != null)
				for (int i = 0; i < pua.Length; i++)
					pua[i].pud.E_OnSetPointer -= SetPointer;
			pua = null;
		}

		/// <summary>
		/// After the increment the count is at least 1, so any pointer set once isSetPathEnd is
		/// true finishes and removes the selection listeners.
		/// </summary>
		private void SetPointer(object obj)
		{
			pointerCount++;
			if (pointerCount >= 1 && isSetPathEnd)
			{
				tc.Content = "@<ET_End>";
				if (pua != null)
					for (int i = 0; i < pua.Length; i++)
						pua[i].pud.E_OnSetPointer -= SetPointer;
				pua = null;

				GameEditor.GetInstance().pua.E_OnAddPlaceUnitEnd -= SelectObject;
				GameEditor.GetInstance().pua.E_OnCancelSelect -= CancelSelect;
			}
		}
	}
}
