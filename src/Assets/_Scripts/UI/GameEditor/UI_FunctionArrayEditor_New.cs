/*
 * Edits either a trigger or a function array as a tree of UI_ButtonNode items under one root node.
 * The static Create overloads build the editor from a prefab and fill the tree. A TriggerData gets
 * three fixed branches (event, condition, action); a FunctionDataArray gets one branch.
 * SetNodeFunction and AddFunctionArray then recurse into each function's array-typed parameters.
 * Double-clicks and a right-click menu open a function editor or copy, paste, delete and toggle
 * entries, and the editor's callbacks insert or update nodes beside the last clicked node. Save
 * walks the tree back into the data objects on game save, on clone events and on disable, after
 * which the callback matching the root value's type receives it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Reflection;

public class UI_FunctionArrayEditor_New : MonoBehaviour {
	public RectTransform nodeRt;
	public UI_ButtonNode rootNode;
	/// <summary>
	/// Called from OnDisable with the saved root value when that value is a FunctionDataArray; set
	/// by the matching Create overload.
	/// </summary>
	public D_CallBack De_CallBack;
	/// <summary>
	/// Called from OnDisable with the saved root value when that value is a TriggerData.
	/// </summary>
	public D_CallBack_Trigger De_CallBack_Trigger;
	/// <summary>
	/// Added in Awake when not assigned beforehand, and given the root node in Start; paste and add
	/// both move the selection through it.
	/// </summary>
	public UI_ButtonNodeArray bna;

	/// <summary>
	/// Stored in UI_ButtonNode.type of array nodes and their functions; Event and Condition switch
	/// the function editor into the matching mode, while Action also covers any unknown array type
	/// string.
	/// </summary>
	public enum FunctionArrayType {
		Event,
		Condition,
		Action,
	}
	/// <summary>
	/// Static, so a copied node outlives this editor instance; it hangs under the inactive
	/// copyRootNode, which is built on the first copy and reused by every later copy.
	/// </summary>
	private static UI_ButtonNode copyButtonNode;
	private static UI_ButtonNode copyRootNode;

	//仅仅用来存储数据
	private class CopyFunctionDataInfo {
		public object type;
		public FunctionData fd;
	}
	UI_ButtonNode lastClickNode_;
	/// <summary>
	/// Until a node in this editor is clicked, this falls back to the globally last selected node;
	/// the add and set callbacks act on whatever it returns.
	/// </summary>
	UI_ButtonNode lastClickNode {
		get {
			if (lastClickNode_ == null) {
				return UI_ButtonNodeArray.lastSelectedNode;
			}
			return lastClickNode_;
		}
	}

	/// <summary>
	/// The Create overloads use rootNode right after OBJ.CreateUI returns, which relies on the root
	/// being built here; its click, size and right-click events are routed to this editor.
	/// </summary>
	private void Awake() {
		rootNode = UI_ButtonNode.Create(nodeRt, string.Empty);
		rootNode.canRevise = false;
		rootNode.E_OnUpdateSize += OnUpdateSize;
		rootNode.E_OnClick += OnClickNode;
		rootNode.E_OnDoubleClick += OnDoubleClickNode;
		rootNode.E_OnRightClick += OnRightClick;
		rootNode.target = this;

		if (bna == null) {
			bna = gameObject.AddComponent<UI_ButtonNodeArray>();
		}
	}

	private void Start() {
		// Moves the root under nodeRt and resets its position if creation did not leave it there.
		if (rootNode.transform.parent != nodeRt) {
			rootNode.transform.SetParent(nodeRt);
			rootNode.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		}
		bna.SetRootNode(rootNode);
	}

	private void OnEnable() {
		UIManager.AddUI(gameObject);
		rootNode.gameObject.SetActive(true);
		EventManager.E_UpdateData += OnUpdateData;
		EventManager.E_CloneData += OnCloneData;
		EventManager.E_RemoveData += OnDeleteData;

		GameEditor.E_OnSaveGame += OnSaveGame;
	}

	private void OnDisable() {
		UIManager.RemoveUI(gameObject);
		rootNode.gameObject.SetActive(false);
		EventManager.E_UpdateData -= OnUpdateData;
		EventManager.E_CloneData -= OnCloneData;
		EventManager.E_RemoveData -= OnDeleteData;

		GameEditor.E_OnSaveGame -= OnSaveGame;

		// The tree is written back into the data first, so the callback receives the edited
		// objects.
		Save(rootNode);
		if (rootNode.value is TriggerData) {
			if (De_CallBack_Trigger != null) De_CallBack_Trigger((TriggerData)rootNode.value);
		} else if (rootNode.value is FunctionDataArray) {
			if (De_CallBack != null) De_CallBack((FunctionDataArray)rootNode.value);
		}
	}

	void OnSaveGame() {
		Save(rootNode);
	}

	void Update() {
		
	}

	void OnUpdateSize(Vector2 size) {
		nodeRt.sizeDelta = size;
	}

	void OnClickNode(UI_ButtonNode bn) {
		lastClickNode_ = bn;
	}

	/// <summary>
	/// Also reached from the "修改" menu entry. A node without a FunctionData opens an empty editor
	/// whose result is added through OnAddFunctionEnd; an existing function opens prefilled, and
	/// OnSetFunctionEnd receives the result.
	/// </summary>
	void OnDoubleClickNode(UI_ButtonNode bn) {
		UI_FunctionEditor ue = null;
		if (bn.value is TriggerData) {
			bn.OnClickShrinkButton();
			return;
		} else if (bn.value == null || !(bn.value is FunctionData))
			ue = UI_FunctionEditor.Create(OnAddFunctionEnd);
		else
			ue = UI_FunctionEditor.Create(OnSetFunctionEnd, (FunctionData)bn.value);

		// Function nodes inherit their array's type in AddFunctionArray and OnAddFunctionEnd, so
		// editing a function inside an event list also opens the editor in event mode.
		if (bn.type is FunctionArrayType) {
			switch ((FunctionArrayType)bn.type) {
				case FunctionArrayType.Event: ue.isEvent = true; break;
				case FunctionArrayType.Condition: ue.isCondition = true; break;
			}
		}
	}

	/// <summary>
	/// The menu labels double as the command keys matched in OnSelect, so both places must change
	/// together. For trigger nodes the panel is created and closed at once, so they get no menu.
	/// </summary>
	void OnRightClick(UI_ButtonNode node) {
		UI_MiniSelectPanel mp = UI_MiniSelectPanel.Create();
		if (node.value is TriggerData) {
			mp.Close();
			return;
		}
		mp.Add("添加函数", node);
		if (node.value is FunctionData) {
			mp.Add("修改", node);
			mp.Add("复制", node);
			if (CanPaste(node))
				mp.Add("粘贴", node);
			mp.Add("删除", node);
            mp.Add("关闭/开启", node);
		} else if (node.value is FunctionDataArray) {
			if (CanPaste(node))
				mp.Add("粘贴", node);
		} else if (node.value is VarData) {
			VarData data = (VarData)node.value;
			if (typeof(FunctionDataArray).IsAssignableFrom(data.GetType()) && CanPaste(node))
				mp.Add("粘贴", node);
		}
		mp.De_OnSelect = OnSelect;
	}

	void OnSelect(UI_SelectFrame sf) {
		switch (sf.value) {
			case "添加函数": AddFunction((UI_ButtonNode)sf.obj); break;
			case "修改": OnDoubleClickNode((UI_ButtonNode)sf.obj); break;
			case "复制": Copy(sf); break;
			case "粘贴": Paste(sf); break;
			case "删除": ((UI_ButtonNode)sf.obj).Delete(false); break;
			case "关闭/开启": SetFunctionDataState((UI_ButtonNode)sf.obj); break;
		}
	}

	/// <summary>
	/// 复制节点
	/// 节点没办法直接复制，所谓的复制就是存节点数据
	/// </summary>
	void Copy(UI_SelectFrame sf) {
		if (sf.obj is UI_ButtonNode) {
			UI_ButtonNode bn = (UI_ButtonNode)sf.obj;
			if (bn.value is FunctionData) {
				// copyRootNode is kept inactive so the copy never shows; CanPaste later compares
				// the copy's type against the target's.
				if (copyButtonNode == null) {
					if (copyRootNode == null) {
						copyRootNode = UI_ButtonNode.CreateRoot(null, "Copy");
						copyRootNode.gameObject.SetActive(false);
					}
					copyButtonNode = copyRootNode.Add();
				}
				copyButtonNode.Copy(bn);
			}
		}
	}

	/// <summary>
	/// Types are compared as strings, and a substring match in either direction is enough. Example:
	/// a copy of type Event pastes onto any Event node, but not onto an Action node, since neither
	/// "Event" nor "Action" contains the other.
	/// </summary>
	bool CanPaste(UI_ButtonNode bn) {
		if (copyButtonNode == null)
			return false;
		if (!copyButtonNode.type.ToString().Contains(bn.type.ToString()) && !bn.type.ToString().Contains(copyButtonNode.type.ToString()))
			return false;
		return true;
	}

	/// <summary>
	/// 粘贴节点
	/// </summary>
	void Paste(UI_SelectFrame sf) {
		if (sf.obj is UI_ButtonNode) {
			UI_ButtonNode bn = (UI_ButtonNode)sf.obj;
			if (bn.value is FunctionData) {
				UI_ButtonNode n = rootNode.Add();
				n.Copy(copyButtonNode);
				n.SetParentNode(bn.parentNode);
				n.SetIndex(bn.GetIndex() + 1, false);
				bna.SelectNode(n);
			} else if (bn.value is FunctionDataArray || bn.value is VarData) {
				UI_ButtonNode n = rootNode.Add();
				n.Copy(copyButtonNode);
				n.SetParentNode(bn);
				n.SetIndex(0, false);
				bna.SelectNode(n);
			}
		}
	}

    /// <summary>
    /// Only the flag on the FunctionData object changes, so Save carries it along with that object.
    /// </summary>
    void SetFunctionDataState(UI_ButtonNode bn)
    {
        if(bn.value is FunctionData)
        {
            ((FunctionData)bn.value).isClose = !((FunctionData)bn.value).isClose;
            UpdateFunctionData(bn, (FunctionData)bn.value);
        }
    }

	/// <summary>
	/// 拖拽返回
	/// </summary>
	void OnEndDragNode(UI_ButtonNode node, UI_ButtonNode targetNode) {
		if (!(node.value is FunctionData))
			return;
		if (node.parentNode == targetNode.parentNode) {
			Debug.Log("相同父节点");
			node.SetIndex(targetNode.GetIndex(), false);
		} else {
			Debug.Log("S" + node.value + "__" + node.type);
			Debug.Log("Z" + targetNode.value + "__" + targetNode.type);
			if (node.type.ToString() == targetNode.type.ToString()) {
				if (targetNode.list.Count > 0 && targetNode.list[0].value is VarData)	//如果目标节点是变量节点，那么拒绝添加
					return;
				if (targetNode.IsArray)
					node.SetParentNode(targetNode);
				else if (targetNode.parentNode != null)
					node.SetParentNode(targetNode.parentNode);
			}
		}
	}

	void AddFunction(UI_ButtonNode bn) {
		UI_FunctionEditor ue = UI_FunctionEditor.Create(OnAddFunctionEnd);
		if (bn.type is FunctionArrayType) {
			switch ((FunctionArrayType)bn.type) {
				case FunctionArrayType.Event: ue.isEvent = true; break;
				case FunctionArrayType.Condition: ue.isCondition = true; break;
			}
		}
	}

    /// <summary>
    /// Closed functions are drawn in black at half alpha, open ones at full alpha.
    /// </summary>
    void UpdateFunctionData(UI_ButtonNode bn, FunctionData fd)
    {
        if (fd.isClose)
        {
            bn.SetTextInitColor(new Color(0.0f, 0.0f, 0.0f, 0.5f));
        }
        else
        {
            bn.SetTextInitColor(new Color(0.0f, 0.0f, 0.0f, 1f));
        }
    }

	/// <summary>
	/// If the last clicked node is a function with a parent, the new function goes into that parent
	/// right after it; otherwise it becomes the first child of the clicked node. Example: adding
	/// after the function at index 2 of an action list places the new node at index 3 of the same
	/// list.
	/// </summary>
	void OnAddFunctionEnd(FunctionData fd) {
		UI_ButtonNode tgNode = lastClickNode;
		if(lastClickNode.value is FunctionData && lastClickNode.parentNode) {
			tgNode = lastClickNode.parentNode;
		}
		UI_ButtonNode m_bn = tgNode.Add();
		
		if (tgNode != lastClickNode) {
			m_bn.SetIndex(lastClickNode.GetIndex() + 1, false);
		}else
			m_bn.SetIndex(0, false);
		
		// Copying the target's type keeps editor mode and CanPaste working for the new node.
		m_bn.type = tgNode.type;
		SetNodeFunction(m_bn, fd);

		bna.ClearSelectedNodeList();
		bna.AddSelectedNode(m_bn);
	}

	/// <summary>
	/// If the edited function keeps its name, only non-function parameters are copied into the
	/// existing FunctionData, so nested arrays and their nodes stay as they are. A longer incoming
	/// list grows the old array one slot per missing index. A different name rebuilds the node
	/// through SetNodeFunction.
	/// </summary>
	void OnSetFunctionEnd(FunctionData fd) {
		if (lastClickNode.value is FunctionData && ((FunctionData)lastClickNode.value).name == fd.name) {
			FunctionData mfd = (FunctionData)lastClickNode.value;
			for (int i = 0; i < fd.varDataArray.Length; i++) {
				if (!fd.varDataArray[i].IsFunction()) {
					if (i >= mfd.varDataArray.Length) {
						mfd.varDataArray = Tool.ArrayAddObject<VarData>(mfd.varDataArray, null);
						Debug.Log("函数参数越界，自动填充一个数组");
					}
					mfd.varDataArray[i] = fd.varDataArray[i];
				}
			}
			lastClickNode.SetText(fd.GetValueText(true,false));
			return;
		}
		SetNodeFunction(lastClickNode, fd);
		rootNode.updateNode = true;
	}

	/// <summary>
	/// Each call creates a new editor instance and fills its tree at once.
	/// </summary>
	public static UI_FunctionArrayEditor_New Create(D_CallBack_Trigger callback, TriggerData td) {
		UI_FunctionArrayEditor_New fa = Create();
		fa.De_CallBack_Trigger = callback;
		fa.SetNodeTrigger(fa.rootNode, td);
		return fa;
	}

	public static UI_FunctionArrayEditor_New Create(D_CallBack callback, FunctionDataArray initFunctionArray) {
		UI_FunctionArrayEditor_New fa = Create();
		fa.SetNodeFunctionArray(fa.rootNode, initFunctionArray);
		fa.De_CallBack = callback;
		return fa;
	}

	private static UI_FunctionArrayEditor_New Create() {
		UI_FunctionArrayEditor_New fa = OBJ.CreateUI("UI/GameEditor/UI_FunctionArrayEditor_New", UI_GameEditor.CanHideTransfrom).GetComponent<UI_FunctionArrayEditor_New>();
		return fa;
	}

	/// <summary>
	/// Saves what the root currently shows, then adds three undeletable blue children in event,
	/// condition, action order. A null td becomes a new TriggerData, which the node then holds.
	/// </summary>
	public void SetNodeTrigger(UI_ButtonNode node, TriggerData td) {

		//默认上一个保存下来
		Save(rootNode);

		if (td == null)
			td = new TriggerData();
		UI_ButtonNode eventNode = node.Add();
		eventNode.canDelete = false;
		eventNode.SetTextInitColor(Color.blue);
		SetNodeFunctionArray(eventNode, td.eventData);

		UI_ButtonNode conditionNode = node.Add();
		conditionNode.canDelete = false;
		conditionNode.SetTextInitColor(Color.blue);
		SetNodeFunctionArray(conditionNode, td.conditionData);

		UI_ButtonNode actionNode = node.Add();
		actionNode.canDelete = false;
		actionNode.SetTextInitColor(Color.blue);
		SetNodeFunctionArray(actionNode, td.actionData);

		node.value = td;
		node.SetText(td.name);
		node.canDelete = false;
		node.type = "T";
	}

	/// <summary>
	/// Events are matched against the shown trigger by reference; others are ignored.
	/// </summary>
	public void OnUpdateData(object obj) {
		if (obj is TriggerData && rootNode.value == obj) {
			rootNode.SetText(((TriggerData)obj).name);
		}
	}

	/// <summary>
	/// After the clear, Save on disable finds no children to write back for this trigger.
	/// </summary>
	public void OnDeleteData(object obj) {
		if (obj is TriggerData && rootNode.value == obj) {
			rootNode.ClearArray(false);
		}
	}

	public void OnCloneData(object obj) {
		if (obj is TriggerData && rootNode.value == obj) {
			Save(rootNode);
		}
	}

	/// <summary>
	/// A null array becomes an empty ActionDataArray, so a missing list is edited as actions. The
	/// node takes its heading from the array's type and gets one child per function.
	/// </summary>
	public void SetNodeFunctionArray(UI_ButtonNode node, FunctionDataArray fda) {
		if (fda == null)
			fda = new ActionDataArray();
		node.value = fda;
		node.IsArray = true;
		SetNodeType(node, fda, true);
		//设置节点信息
		AddFunctionArray(fda, node);
	}

	void SetNodeType(UI_ButtonNode node, FunctionDataArray fda, bool setName = false) {
		if (fda == null)
			return;
		switch (fda.type) {
			case "E": SetFunctionArrayType(node, FunctionArrayType.Event, setName); break;
			case "C": SetFunctionArrayType(node, FunctionArrayType.Condition, setName); break;
			case "A": SetFunctionArrayType(node, FunctionArrayType.Action, setName); break;
			default:
				SetFunctionArrayType(node, FunctionArrayType.Action, setName);
				break;
		}
	}

	/// <summary>
	/// Rebuilds a function node from scratch. Old children are cleared, then each parameter whose
	/// runtime type is FunctionDataArray or a direct subclass gets an undeletable child filled
	/// recursively; other parameters get no child node.
	/// </summary>
	void SetNodeFunction(UI_ButtonNode node, FunctionData fd) {
		//清空node的参数/变量
		node.ClearArray(false);
		node.IsArray = false;

		node.SetText(fd.GetValueText(true,false));
		node.value = fd;
		if (fd.varDataArray == null)
			return;
		VarDataDefaultValueAttribute[] defaultValues = null;
		if (fd.GetMethodInfo() != null) {
			defaultValues = (VarDataDefaultValueAttribute[])fd.GetMethodInfo().GetCustomAttributes(typeof(VarDataDefaultValueAttribute), false);
		}

		//初始化这个fd的子变量
		for (int i = 0; i < fd.varDataArray.Length; i++) {
			//如果有这个变量
			if (fd.varDataArray[i].GetType() == typeof(FunctionDataArray) 
				|| fd.varDataArray[i].GetType().BaseType == typeof(FunctionDataArray)) {

				// When the parameter holds no array yet, an empty one is created from the
				// parameter's exact type.
				FunctionDataArray mfda = (FunctionDataArray)fd.varDataArray[i].Get(false);
				if (mfda == null) {
					if (fd.varDataArray[i].GetType() == typeof(EventDataArray))
						mfda = new EventDataArray();
					else if (fd.varDataArray[i].GetType() == typeof(ConditionDataArray))
						mfda = new ConditionDataArray();
					else if (fd.varDataArray[i].GetType() == typeof(ActionDataArray))
						mfda = new ActionDataArray();
					else if (fd.varDataArray[i].GetType() == typeof(FunctionDataArray))
						mfda = new FunctionDataArray();
					mfda.Set();
				}
				UI_ButtonNode ubn = node.Add(mfda.name);

				ubn.value = fd.varDataArray[i];
				ubn.canDelete = false;
				ubn.IsArray = true;
				ubn.canRevise = false;
				ubn.SetTextColor(Color.blue);
				node.canAddNode = false;

				// VarDataDefaultValueAttribute entries on the function's method relabel the child
				// whose parameter index equals the entry's Index; entries with null Text are
				// skipped.
				if (defaultValues != null) {
					for (int j = 0; j < defaultValues.Length; j++) {
						if (defaultValues[j].Text == null)
							continue;
						if (defaultValues[j].Index == i) {
							ubn.SetText(defaultValues[j].Text);
						}
					}
				}
				SetNodeType(ubn, mfda);	//设置变量数组类型
				AddFunctionArray(mfda, ubn);
			}
		}
		UpdateFunctionData(node, fd);
	}

	/// <summary>
	/// Each function child gets its array's type after SetNodeFunction has built its own subtree.
	/// </summary>
	void AddFunctionArray(FunctionDataArray fda, UI_ButtonNode node) {
		if (fda == null || fda.fdArray == null)
			return;
		for (int i = 0; i < fda.fdArray.Length; i++) {
			UI_ButtonNode mybn = node.Add(fda.fdArray[i].GetValueText(true,false), fda.fdArray[i]);
			SetNodeFunction(mybn, fda.fdArray[i]);
			SetNodeType(mybn, fda);	//设置函数类型
		}
	}

	/// <summary>
	/// With setName, the node is also relabeled and locked against renaming; type is set in every
	/// case.
	/// </summary>
	public void SetFunctionArrayType(UI_ButtonNode node, FunctionArrayType fat, bool setName = false) {
		if (setName) {
			switch (fat) {
				case FunctionArrayType.Event: node.SetText("事件"); node.canRevise = false; break;
				case FunctionArrayType.Condition: node.SetText("条件"); node.canRevise = false; break;
				case FunctionArrayType.Action: node.SetText("动作"); node.canRevise = false; break;
			}
		}
		node.type = fat;
	}

	/// <summary>
	/// Recursive write-back from the tree into the data; a null bn means the root. A trigger node
	/// saves each child in turn.
	/// </summary>
	public void Save(UI_ButtonNode bn) {
		if (bn == null) {
			bn = rootNode;
		}
		if (bn.value is TriggerData) {
			for (int i = 0; i < bn.list.Count; i++) {
				Save(bn.list[i]);
			}
		}else if (bn.value is FunctionDataArray || bn.value is VarData) {
			FunctionDataArray fda = null;
			VarData tgVardata = null;
			// Only a VarData that reports IsFunction is saved; its array is handed back through
			// OnSetFunctionArrayEnd once rebuilt.
			if (bn.value is VarData) {
				tgVardata = (VarData)bn.value;
				if (tgVardata != null && tgVardata.IsFunction()) {
					fda = (FunctionDataArray)tgVardata.GetValue(null);
					if (fda == null)
						fda = new FunctionDataArray();
				} else {
					return;
				}
			} else {
				fda = (FunctionDataArray)bn.value;	//现在其原始值为FunctionDataArray
			}
			// fdArray is rebuilt from the FunctionData children in their current tree order, each
			// saved first, so moves, pastes and deletions in the tree take effect here.
			List<FunctionData> fdList = new List<FunctionData>();
			for (int i = 0; i < bn.list.Count; i++) {
				if (bn.list[i].value is FunctionData) {
					Save(bn.list[i]);
					fdList.Add((FunctionData)bn.list[i].value);
				}
			}
			
			fda.fdArray = fdList.ToArray();
			if(tgVardata != null)
				tgVardata.OnSetFunctionArrayEnd(fda);

			fdList.Clear();
			fdList = null;
		}else if (bn.value is FunctionData && bn.IsArray) {
			FunctionData fd = (FunctionData)bn.value;
			for(int i = 0; i < bn.list.Count; i++) {
				if(bn.list[i].value is VarData) {
					Save(bn.list[i]);
					for(int j = 0; j < fd.varDataArray.Length; j++) {
						if(fd.varDataArray[j].name == ((VarData)bn.list[i].value).name) {
							fd.varDataArray[j] = (VarData)bn.list[i].value;
						}
					}
				}
			}
		}
	}

	public void SaveFunctionArray(UI_ButtonNode bn) {
		if (bn.value != null) {
			for (int i = 0; i < bn.list.Count; i++) {
			}
		}
	}
    /// <summary>
    /// Signature of the callback that receives the saved array when the editor is disabled.
    /// </summary>
    public delegate void D_CallBack(FunctionDataArray fda);
    /// <summary>
    /// Signature of the callback that receives the saved trigger when the editor is disabled.
    /// </summary>
    public delegate void D_CallBack_Trigger(TriggerData td);
}
