/*
 * Builds a tree of button nodes listing an object's editable attributes and writes edits back. Add
 * asks ObjectAttributesEditor for the object's attributes. Values whose type is in the first type
 * list become leaf nodes and are collected in oadList. Values whose type is in the second list
 * become collapsed sub-branches filled by recursion. Double-click opens a value's setter and
 * right-click offers "set to null" or "reset to default"; each finished edit flows into
 * SaveObjectAttributes, which stores revised entries in the bound ObjectAttributesDataArray and,
 * when valueSave is true, writes values back into the live objects. SetInit must precede Set or
 * Add so defaults come from that object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class UI_ObjectAttributesEditor : MonoBehaviour
{
	public delegate void D_OnAttributesEditEnd();
	/// <summary>
	/// Raised after every save. OnDisable drops all its subscribers, so they must subscribe again
	/// after each enable.
	/// </summary>
	public event D_OnAttributesEditEnd E_OnAttributesEditEnd;
	public delegate void D_OnAttributesSaveEnd(ObjectAttributesData oad);
	/// <summary>
	/// Raised only when a single attribute was saved; the full save in SaveAndClose passes null and
	/// skips it.
	/// </summary>
	public event D_OnAttributesSaveEnd E_OnAttributesSaveEnd;
	public event D_OnAttributesEditEnd E_OnClose;
	public event D_OnAttributesEditEnd E_OnSave;

	/// <summary>
	/// Override store bound by the latest Add; null means edits reach only the live objects.
	/// </summary>
	ObjectAttributesDataArray oadArray = null;

	public RectTransform rootNodeRt;
	UI_ButtonNode rootNode = null;
	UI_ButtonNodeArray bna;

	public Transform grid;

	void Awake()
	{
		// Without an assigned root rect, the tree is built on this object's own rect.
		if (rootNodeRt == null) {
			rootNodeRt = transform as RectTransform;
		}

		rootNode = UI_ButtonNode.CreateRoot (rootNodeRt, "属性");
		rootNode.E_OnDoubleClick += OnDoubleClick;
		rootNode.E_OnRightClick += OnRightClick;

		bna = gameObject.AddComponent<UI_ButtonNodeArray> ();
		bna.SetRootNode (rootNode);
		bna.associateRt = rootNodeRt;

		windows = GetComponent<UI_Windows> ();
		if (windows != null) {
			// The window's close control routes through Close so E_OnClose and destroy-or-hide
			// still apply.
			windows.E_OnClose += Close;
		}
	}

	void OnDoubleClick(UI_ButtonNode bn)
	{
		// Array nodes only toggle open or closed; leaf nodes open the value setter.
		if (bn.IsArray) {
			bn.OnClickShrinkButton ();
		} else {
			if (bn.value is ObjectAttributesData) {
				
				// These static settings hold only while the setter panel is built: its UI is
				// parented under this editor, and hiding is turned off for editors made by Create.
				// Both are restored right after so later UI is unaffected.
				UI_VarSetPanel.UseCanHideTransfrom = !isCreate;
				OBJ.UIParent = transform;
				(bn.value as ObjectAttributesData).vd.Set ();
				(bn.value as ObjectAttributesData).vd.SetCallback (OnSetObjectAttributesDataValueEnd);
				OBJ.UIParent = null;
				UI_VarSetPanel.UseCanHideTransfrom = true;
			}
		}
	}

	void OnRightClick(UI_ButtonNode bn)
	{
		if (bn == null) {
			return;
		}
		if (bn.value is ObjectAttributesData) {
			ObjectAttributesData oad = bn.value as ObjectAttributesData;

			UI_MiniSelectPanel msp = UI_MiniSelectPanel.Create (transform);
            // Null is offered only for strings and ObjectData-derived types; if neither option
            // applies, the empty menu is closed at once.
            if (oad.varType == typeof(string) || typeof(ObjectData).IsAssignableFrom(oad.varType)) {
                msp.Add("设置为空", OnSetToNull);
            }

			if (oad.IsRevise) {
				msp.Add ("重置为默认", OnReObjectAttributeData);
			}

			if (msp.GetSelectFrameCount () <= 0) {
				msp.Close ();
			}
		}
	}

	void OnReObjectAttributeData()
	{
		// Both menu actions act on the root's LastClickNode, the node that was right-clicked, and
		// do nothing if it is an array node.
		if (!rootNode.LastClickNode || !(rootNode.LastClickNode.value is ObjectAttributesData)) {
			return;
		}

		ObjectAttributesData oad = rootNode.LastClickNode.value as ObjectAttributesData;
		// Copies the default value back, then refreshes the node and saves, the same path a manual
		// edit takes.
		oad.vd.Copy (oad.initValue.vd);
		UpdateButtonNode (rootNode.LastClickNode, oad);
		SaveObjectAttributes (oad);


	}

	void OnSetToNull()
	{
		if (!rootNode.LastClickNode || !(rootNode.LastClickNode.value is ObjectAttributesData)) {
			return;
		}

		ObjectAttributesData oad = rootNode.LastClickNode.value as ObjectAttributesData;
		oad.vd.SetToNull ();
		UpdateButtonNode (rootNode.LastClickNode, oad);
		SaveObjectAttributes (oad);
	}

	void UpdateButtonNode(UI_ButtonNode bn, ObjectAttributesData oad)
	{
		if (bn == null || oad == null) {
			return;
		}

		bn.value = oad;
        // Attributes whose via has OAE set are clickable only for the user whose ID matches the
        // game's owner; for other attributes interactability is left as it was.
        if (oad.via  != null  &&  oad.via.OAE) {
            bn.SetInteractable(User.GetUserID() == GameData.GetInstance().gid.user);
        } 

		bn.SetText(oad.varName, oad.varValue);

		// Revised values show in red, unchanged ones in black.
		if (oad.IsRevise) {
			bn.SetTextColor_DefAlpha (Color.red);
		} else {
			bn.SetTextColor_DefAlpha (Color.black);
		}
	}

	/// <summary>
	/// Create clears this while instantiating, so that instance's OnEnable turns off its own
	/// useUIManager; it is restored right after.
	/// </summary>
	public static bool S_UseUIManager = true;

	/// <summary>
	/// When true, each finished edit is saved immediately through OnSetObjectAttributesData.
	/// </summary>
	public bool autoSave = false;
    private ObjectAttributesData currentEditOad = null;
	/// <summary>
	/// Set by Create: such editors close on Esc, are destroyed rather than hidden, and open setters
	/// with hiding turned off.
	/// </summary>
	bool isCreate = false;

	UI_Windows windows = null;

	/// <summary>
	/// Default-value source used by Add when no other is given; cleared in OnDisable.
	/// </summary>
	object initObject = null;

	public static UI_ObjectAttributesEditor Create(Transform parent = null)
	{
		S_UseUIManager = false;
		UI_ObjectAttributesEditor oae = OBJ.CreateUI ("UI/GameEditor/UI_ObjectAttributesEditor", parent).GetComponent<UI_ObjectAttributesEditor> ();
		oae.isCreate = true;

		UI_Panel.Create (oae.transform, UI_Panel.PanelMode.Common);

		S_UseUIManager = true;

		// Centres the editor with a fixed 450 by 450 size.
		oae.GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;
		oae.GetComponent<RectTransform> ().sizeDelta = new Vector2 (450, 450);


		return oae;
	}

	void OnSetObjectAttributesDataValueEnd()
	{
		// Setter callback: re-reads the clicked node, refreshes its text and colour, then saves if
		// autoSave is on.
		if (rootNode.LastClickNode.value is ObjectAttributesData) {
            currentEditOad = (ObjectAttributesData)rootNode.LastClickNode.value;
            UpdateButtonNode(rootNode.LastClickNode, currentEditOad);
			OnSetObjectAttributesData (currentEditOad);
		}
	}



	/// <summary>
	/// Leaf types. A type matches if it is listed or its direct base type is listed, so any enum
	/// matches through System.Enum. A class two levels below ObjectData does not match. An int[]
	/// attribute is judged as int.
	/// </summary>
	System.Type[] availableAttributesTypeArray = new System.Type[]
	{
			typeof(int), 
            typeof(SkillAssociationData),
			typeof(string), 
			typeof(double), 
			typeof(float), 
			typeof(bool),
			typeof(Unit),
			typeof(Level), 
            typeof(Vector2),
			typeof(Vector3),
			typeof(VectorData),
			typeof(FunctionData),
			typeof(FunctionDataArray),
			typeof(System.Enum),
			typeof(GameResourceData),
			typeof(ColorData),
			typeof(Color),
            typeof(ObjectData),
	};

	/// <summary>
	/// Container types whose values are expanded into sub-branches of their own attributes.
	/// </summary>
	System.Type[] availableAttributesTypeArray2 = new System.Type[]
	{
		typeof(GameLoadInfo),
		typeof(ColliderData),
		typeof(RigidbodyData),
		typeof(EditorAttributeData),
        typeof(ScoreAttributeData),
	};


	/// <summary>
	/// Attribute names excluded from both the leaf and the branch checks.
	/// </summary>
	string[] notAvailableNameArray = new string[]
	{
		"path",
		"ID",
		"type",
		"editorDescribe",
		"prefabPath",
	};


	/// <summary>
	/// Returns the first leaf whose vd.name equals name, or null; branch nodes are not in oadList.
	/// </summary>
	public ObjectAttributesData FindAttributeValue(string name)
	{
		for (int i = 0; i < oadList.Count; i++) {
			if (oadList [i].vd.name == name) {
				return oadList [i];
			}
		}
		return null;
	}



	public bool valueSave = true;
	/// <summary>
	/// With oad null, every leaf is written back. UpdateButtonNode then gets null and returns at
	/// its guard.
	/// </summary>
	public void SaveObjectAttributes(ObjectAttributesData oad = null)
	{
		if (oadArray != null) {
			DataSave (oad);
		}


		if (valueSave) {
			ValueSave (oad);
		}

		UpdateButtonNode (rootNode.Find (oad), oad);


		if (E_OnAttributesEditEnd != null) {
			E_OnAttributesEditEnd ();
		}
		if (E_OnAttributesSaveEnd != null && oad != null) {
			E_OnAttributesSaveEnd (oad);
		}
	}

	public void SaveAndClose()
	{
		// Saves every attribute, raises E_OnSave, then closes, in that order.
		SaveObjectAttributes ();
		if (E_OnSave != null) {
			E_OnSave ();
		}
		Close ();
	}

	void ValueSave(ObjectAttributesData oad = null)
	{
		Debug.Log ("值保存");

		if (oad != null) {
            // Writes the value into the object that owns the attribute, which may be a nested
            // value rather than the root object.
            ObjectAttributesEditor.SetObjectAttributes (oad.GetObject (), oad);
		} else {
			for (int i = 0; i < oadList.Count; i++) {
				ObjectAttributesEditor.SetObjectAttributes (oadList [i].GetObject (), oadList [i]);
			}
		}
	}

	/// <summary>
	/// The argument is not used: the stored array is rebuilt from every revised leaf. Entries that
	/// are no longer revised, such as one reset to default, drop out of it. The local list shadows
	/// the field, which is reached through this.
	/// </summary>
	void DataSave(ObjectAttributesData oad)
	{
		Debug.Log ("数据保存");

		List<ObjectAttributesData> oadList = new List<ObjectAttributesData> ();
		for (int i = 0; i < this.oadList.Count; i++) {
			if (this.oadList [i].IsRevise) {
				if (this.oadList [i].vd.setType != null) {
					// Entries with a setType call Get before being stored.
					this.oadList [i].Get ();
				}

				oadList.Add (this.oadList [i]);
			}
		}

        oadArray.oadArray = oadList.ToArray();

		oadList.Clear ();
		oadList = null;
	}

	List<ObjectAttributesData> oadList = new List<ObjectAttributesData> ();

	


	

	/// <summary>
	/// 清除一切属性
	/// </summary>
	public void Clear()
	{
		// Empties the node tree and the leaf list. oadArray and initObject are kept.
		if (rootNode) {
            rootNode.ClearArray(false);
		}
		oadList.Clear ();
	}

	

	/// <summary>
	/// 设置并赋值
	/// </summary>
	/// <param name="obj">Object.</param>
	public void SetAndAssignment(object obj, ObjectAttributesDataArray oadArray)
	{
		// Builds the tree, then copies stored values into the matching leaves without making them
		// the defaults.
		Set (obj, oadArray);
        SetObjectAttributesDataArray(oadArray, false);

	}
	/// <summary>
	/// 设置初始值
	/// </summary>
	/// <param name="obj">Object.</param>
	public void SetInit(object obj)
	{
		initObject = obj;
	}

	public bool notSetSkillAttribute = false;

	public void Set(object obj, ObjectAttributesDataArray oadArray = null)
	{
		gameObject.SetActive (true);

		// The game editor's main instance is moved past the last sibling index and given a panel.
		if (UI_GameEditor.GetInstance ().oae == this) {
			transform.SetSiblingIndex (transform.parent.childCount + 1);
			UI_Panel.Create (transform, UI_Panel.PanelMode.Common);
		}


		Clear ();
		Add (obj, oadArray);

        // For a SkillData with a non-empty type, the live Skill's attributes are added under the
        // same root. When a non-empty override array exists, the type's initial skill becomes the
        // default source; this happens after the first Add, so it applies only to the skill's
        // entries.
        if (obj is SkillData ) {
            SkillData sd = (SkillData)obj;
            if (sd.type != null && sd.type != string.Empty) {
                Skill skill;
                // With notSetSkillAttribute on, the skill is fetched without the override array.
                if (notSetSkillAttribute) {
                    skill = SkillObjectManager.GetSkill(sd.id, null);
                } else {
                    skill = SkillObjectManager.GetSkill(sd.id, oadArray);
                }
                if (skill != null) {
                    
                    if (oadArray != null  &&  !oadArray.IsNullValue()) {
                        SetInit(SkillObjectManager.GetInitSkill(sd.type));
                    }
                    Add(skill, oadArray);
                }
            }
        }
	}

	/// <summary>
	/// 添加并赋值
	/// </summary>
	/// <param name="obj">Object.</param>
	public void AddAndAssignment(object obj, ObjectAttributesDataArray oadArray)
	{
		Add (obj, oadArray);
        SetObjectAttributesDataArray(oadArray, false);
		// Add resets valueSave to false when an array is given, so it is forced back on
		// afterwards.
		valueSave = true;
	}

	/// <summary>
	/// Each call overwrites this.oadArray and valueSave. A null initObject falls back to the field.
	/// </summary>
	void Add(object obj, ObjectAttributesDataArray oadArray, UI_ButtonNode node, object initObject = null)
	{
		if (obj == null) {
			return;
		}


		if (initObject == null) {
			initObject = this.initObject;
		}

		ObjectAttributesData[] oadArray2 = ObjectAttributesEditor.GetAllObjectAttributeData (obj, initObject);

		this.oadArray = oadArray;

		// With an override array, edits go only to the array unless a caller turns valueSave back
		// on.
		valueSave = oadArray == null;

		for (int i = 0; i < oadArray2.Length; i++) {
			if (IsAvailableAttributesType (oadArray2 [i])) {
				CreateButtonNode (node, oadArray2 [i]);
			} else if (IsAvailableAttributesType2 (oadArray2 [i])) {
                // Example: a ColliderData attribute named "collider" becomes an array node
                // "collider" whose children are ColliderData's own fields. Their defaults come
                // from the default collider value, and the node starts collapsed.
                UI_ButtonNode bn = node.AddArray (oadArray2 [i].varName);
				Add (oadArray2 [i].GetValueObject(), oadArray, bn, oadArray2[i].initValue.GetValueObject());
				bn.canRevise = false;
                bn.CloseArray();
			}
		}
	}

	public void Add(object obj, ObjectAttributesDataArray oadArray = null)
	{
		Add (obj, oadArray, rootNode, null);
	}

	void Update()
	{
		if (isCreate) {
			// Esc closes only editors made by Create.
			if (XInput.IsPressEscKey (0)) {
				Close ();
			}
		}
	}



	/// <summary>
	/// Copies each leaf's matching stored value (null array does nothing; leaves without a match
	/// are unchanged). With isInit, the copied value also becomes the leaf's default.
	/// </summary>
	public void SetObjectAttributesDataArray(ObjectAttributesDataArray oadArray, bool isInit = false)
	{
		if (oadArray == null) {
			return;
		}

		for (int i = 0; i < oadList.Count; i++) {
			ObjectAttributesData oad = oadArray.GetSameObjectAttributesData (oadList [i]);

			if (oad != null) {
				oadList [i].vd.Copy (oad.vd);

				if (isInit) {
                    oadList[i].initValue.vd.Value = oadList[i].vd.Value;
				}
					
				UpdateButtonNode (rootNode.Find (oadList [i]), oadList [i]);
			}
		}
	}

	public void OnSetObjectAttributesData(ObjectAttributesData oad)
	{
		// Called after each edit; saves that one attribute only when autoSave is on.
		if (autoSave) {
			SaveObjectAttributes (oad);
		}
	}

	public bool useUIManager = true;
	void OnEnable()
	{
		// Once the static flag was false at an enable, useUIManager stays false for this instance.
		if (!S_UseUIManager) {
			useUIManager = S_UseUIManager;
		}

		if (useUIManager) {
			UIManager.AddUI (gameObject);
		}
	}

	void OnDisable()
	{
		if (useUIManager) {
			UIManager.RemoveUI (gameObject);
		}

		// Subscribers to edit-end and the default source last only until the editor is disabled.
		E_OnAttributesEditEnd = null;

		initObject = null;
	}

	public void Close()
	{
		// E_OnClose is raised before the editor is destroyed or hidden.
		if (E_OnClose != null) {
			E_OnClose ();
		}

		if (isCreate) {
			Destroy (gameObject);
		} else {
			gameObject.SetActive (false);
		}
	}

	public UI_ButtonNode CreateButtonNode(UI_ButtonNode node, ObjectAttributesData oad)
	{
		UI_ButtonNode bn = node.Add ();
		// Leaves are added to oadList here, so saves and lookups see only leaf attributes.
		bn.canRevise = false;
		UpdateButtonNode (bn, oad);

		oadList.Add (oad);
		return bn;
	}

	bool IsAvailableAttributesType(ObjectAttributesData oad)
	{
		for (int i = 0; i < notAvailableNameArray.Length; i++) {
			if (notAvailableNameArray[i] == oad.varName) {
				return false;
			}
		}

		System.Type oadType = oad.varType;

		// Arrays are judged by their element type.
		if (oadType.IsSubclassOf (typeof(System.Array))) {
			oadType = oadType.GetElementType ();
		}

		for (int i = 0; i < availableAttributesTypeArray.Length; i++) {
			if (oadType == availableAttributesTypeArray [i] || oadType.BaseType == availableAttributesTypeArray [i]) {
				return true;
			}
		}



		return false;
	}

	bool IsAvailableAttributesType2(ObjectAttributesData oad)
	{
		// Same rules as IsAvailableAttributesType against the second list. Add checks leaf types
		// first, so the leaf check wins for a type that passes both.
		for (int i = 0; i < notAvailableNameArray.Length; i++) {
			if (notAvailableNameArray[i] == oad.varName) {
				return false;
			}
		}

		System.Type oadType = oad.varType;

		if (oadType.IsSubclassOf (typeof(System.Array))) {
			oadType = oadType.GetElementType ();
		}

		for (int i = 0; i < availableAttributesTypeArray2.Length; i++) {
			if (oadType == availableAttributesTypeArray2 [i] || oadType.BaseType == availableAttributesTypeArray2 [i]) {

                return true;
			}
		}



		return false;
	}
}
