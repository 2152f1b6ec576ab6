/*
 * Builds and lays out one labelled editor row: a text label followed by an input field, a toggle
 * or a button, created from the UI/UI_EditFrame prefab through the static Create overloads.
 * Callers create the frame, set the label with SetTextContent, then open a control with an Open
 * method or ValueEdit. The label width drives UpdateSize, which positions the control node and
 * resizes the frame. When bound with ValueEdit, a public field on some object is read through
 * reflection to pick and fill the control. Each later input or toggle edit is converted and
 * written back to that field by SaveValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_EditFrame : MonoBehaviour
{
	public Text text;
	public InputField inputField;
	public Toggle toggle;
	public Button button;
	public RectTransform editNodeRt;

	RectTransform rt;
	RectTransform textRt;

	/// <summary>
	/// Three typed callbacks, one per control kind; each handler calls the matching one first and
	/// then De_Callback, which receives the frame itself.
	/// </summary>
	public delegate void D_ToggleCallback (bool be);
	public D_ToggleCallback De_ToggleCallback;

	public delegate void D_StringCallback (string str);
	public D_StringCallback De_StringCallback;

	public delegate void D_ButtonCallback ();
	public D_ButtonCallback De_ButtonCallback;

	public delegate void D_Callback (UI_EditFrame ef);
	public D_Callback De_Callback;

	//所编辑的对象
	object editObject;
	//所编辑的对象的名字
	string editName;
	//所编辑对象的值
	object editValue;
	
	public object value;		

	/// <summary>
	/// Switches all three controls together, including ones whose GameObjects are inactive.
	/// </summary>
	public void SetInteractable(bool be)
	{
		inputField.interactable = be;
		toggle.interactable = be;
		button.interactable = be;
	}

	/// <summary>
	/// Caches the RectTransforms used by the layout methods and by the static Create, and wires the
	/// controls' events to the handlers below; Create reads ef.rt, so it relies on this having run
	/// by the time the prefab is instantiated.
	/// </summary>
	void Awake()
	{
		rt = GetComponent<RectTransform>();
		textRt = text.GetComponent<RectTransform>();
		inputField.onEndEdit.AddListener(OnEndEdit);
		toggle.onValueChanged.AddListener(OnToggleValueChanged);
		button.onClick.AddListener(OnClick);
	}

	/// <summary>
	/// Callbacks see the raw text before it is converted. The conversion follows the input field's
	/// content type, so an integer field stores an int and a decimal field a float. SaveValue then
	/// writes it back if the frame was bound with ValueEdit.
	/// </summary>
	void OnEndEdit(string value)
	{
		if(De_StringCallback!=null)
		{
			De_StringCallback(value);
		}

		if(De_Callback!=null)
		{
			De_Callback(this);
		}

		if(inputField.contentType == InputField.ContentType.Standard)
		{
			editValue = value;
		}
		else if(inputField.contentType == InputField.ContentType.IntegerNumber)
		{
			editValue = int.Parse(value);
		}
		else if(inputField.contentType == InputField.ContentType.DecimalNumber)
		{
			editValue = float.Parse(value);
		}
		SaveValue();
	}

	void OnToggleValueChanged(bool be)
	{
		if(De_ToggleCallback!=null)
		{			
			De_ToggleCallback(be);
		}

		if(De_Callback!=null)
		{
			De_Callback(this);
		}
		// The state is stored as a bool only after the callbacks have run, then written back.
		editValue = be;
		SaveValue();
	}

	/// <summary>
	/// A button has no value, so a click only raises callbacks and never touches the bound field.
	/// </summary>
	void OnClick()
	{
		if(De_ButtonCallback!=null)
		{
			De_ButtonCallback();
		}

		if(De_Callback!=null)
		{
			De_Callback(this);
		}
	}

	/// <summary>
	/// Does nothing unless ValueEdit has set an object; the field is looked up again by name on
	/// each save, and a name with no matching field is ignored.
	/// </summary>
	void SaveValue()
	{
		if(editObject == null)
		{
			return;
		}

		var fi = editObject.GetType().GetField(editName);		

		if(fi != null)
		{
			fi.SetValue(editObject,editValue);
		}
	}

	/// <summary>
	/// Adds to the current position rather than replacing it, so repeated calls accumulate.
	/// </summary>
	public void SetOffset(Vector2 v)
	{
		rt.anchoredPosition+=v;
	}

	public void SetPivot(Vector2 v)
	{
		rt.pivot = v;
	}

	public void SetAnchor(Vector2 v)
	{
		rt.anchorMax = v;
		rt.anchorMin = v;		
	}

	public void SetNodeOffset(Vector2 v)
	{
		editNodeRt.anchoredPosition+=v;
	}

	public void SetTextContent(string content)
	{
		text.text = content;
		// The label is sized to the width its text prefers, and that width then drives the frame
		// layout.
		SetTextWidth(text.preferredWidth);
	}

	public void SetTextWidth(float width)
	{
		textRt.sizeDelta = new Vector2(width,textRt.sizeDelta.y);
		UpdateSize();
	}

	public void SetInputFieldWidth(float width)
	{
		editNodeRt.sizeDelta = new Vector2(width,editNodeRt.sizeDelta.y);
		UpdateSize();
	}

	/// <summary>
	/// Only the node's width changes; its height is left as is.
	/// </summary>
	public void SetToggleSize(float size)
	{
		editNodeRt.sizeDelta = new Vector2(size,editNodeRt.sizeDelta.y);
		UpdateSize();
	}

	/// <summary>
	/// With a button shown, the node becomes the button background wrapping the label: for a label
	/// 80 wide the node is 100 wide, the label sits 10 in, and the frame is 110. Otherwise the node
	/// is placed right of the label; a label of 80 and an input of 100 put the node at x 80 and
	/// make the frame 190.
	/// </summary>
	public void UpdateSize()
	{
		if(button.gameObject.activeSelf)
		{
			editNodeRt.anchoredPosition=new Vector2(0,editNodeRt.anchoredPosition.y);
			editNodeRt.sizeDelta = new Vector2(textRt.sizeDelta.x+20,editNodeRt.sizeDelta.y);
			textRt.anchoredPosition=new Vector2(10,0);
			rt.sizeDelta = new Vector2(editNodeRt.sizeDelta.x + 10, rt.sizeDelta.y);
		}
		else
		{
			editNodeRt.anchoredPosition=new Vector2(textRt.sizeDelta.x,editNodeRt.anchoredPosition.y);				
			rt.sizeDelta = new Vector2(textRt.sizeDelta.x + editNodeRt.sizeDelta.x + 10, rt.sizeDelta.y);
		}		
	}

	public void OpenInputField(InputField.ContentType it = InputField.ContentType.Standard,float width = 100)
	{
		inputField.gameObject.SetActive(true);
		inputField.contentType = it;
		SetInputFieldWidth(width);
	}

	public void OpenToggle()
	{
		toggle.gameObject.SetActive(true);
		SetToggleSize(25);
	}

	public void OpenButton()
	{
		button.gameObject.SetActive(true);
		UpdateSize();
	}

	/// <summary>
	/// String fields are detected by their declared type, so a null string still gets an input
	/// field, while int, float, double and bool are detected from the current boxed value; any
	/// other type opens no control.
	/// </summary>
	public void ValueEdit(object editObject,string editName)
	{		
		
		this.editObject = editObject;
		this.editName = editName;

		var fi = editObject.GetType().GetField(editName);

		if(fi != null)
		{
			editValue = fi.GetValue(editObject);
		}
		
		if(fi.FieldType == typeof(string))
		{
			OpenInputField(InputField.ContentType.Standard);

			if(editValue != null)
			{
				inputField.text = editValue.ToString();
			}		
		}
		else if(editValue is int)
		{			
			OpenInputField(InputField.ContentType.IntegerNumber);
			inputField.text = editValue.ToString();
		}
		else if(editValue is float || editValue is double)		
		{		

			OpenInputField(InputField.ContentType.DecimalNumber);
			if(editValue is float)
			{
				// Shown with two decimals, so 3.14159 appears as 3.14; ending an edit parses that
				// shown text and writes the rounded value back.
				inputField.text = ((float)editValue).ToString("f2");
			}
			else if(editValue is double)
			{
				inputField.text = ((double)editValue).ToString("f2");
			}
		}
		else if(editValue is bool)
		{
			OpenToggle();
			toggle.isOn = (bool)editValue;
		}
	}

	/// <summary>
	/// The factory overloads differ only in which callback slot they fill; with a D_Callback the
	/// handler receives the frame itself.
	/// </summary>
	public static UI_EditFrame CreateButton(Transform parent,string textContent,
	D_ButtonCallback callback)
	{
		UI_EditFrame ef = Create(parent,textContent);
		ef.OpenButton();
		ef.De_ButtonCallback = callback;
		return ef;
	}

	public static UI_EditFrame CreateButton(Transform parent,string textContent,
	D_Callback callback)
	{
		UI_EditFrame ef = Create(parent,textContent);
		ef.OpenButton();
		ef.De_Callback = callback;
		return ef;
	}

	public static UI_EditFrame CreateInputField(Transform parent,string textContent , 
	D_Callback callback = null,
	InputField.ContentType ct = InputField.ContentType.Standard)
	{		
		
		UI_EditFrame ef = Create(parent,textContent);
		// OpenInputField sets Standard and the default width of 100; the requested content type is
		// applied afterwards.
		ef.OpenInputField();
		ef.inputField.contentType = ct;
		ef.De_Callback = callback;
		return ef;
	}

	public static UI_EditFrame CreateInputField(Transform parent,string textContent , 
	D_StringCallback callback ,
	InputField.ContentType ct = InputField.ContentType.Standard)
	{		
		
		UI_EditFrame ef = Create(parent,textContent);
		ef.OpenInputField();
		ef.inputField.contentType = ct;
		ef.De_StringCallback = callback;
		return ef;
	}

	public static UI_EditFrame CreateToggle(Transform parent,string textContent,
	D_ToggleCallback callback)
	{
		UI_EditFrame ef = Create(parent,textContent);
		ef.OpenToggle();
		ef.De_ToggleCallback = callback;
		return ef;
	}

	public static UI_EditFrame CreateToggle(Transform parent,string textContent,
	D_Callback callback)
	{
		UI_EditFrame ef = Create(parent,textContent);
		ef.OpenToggle();
		ef.De_Callback = callback;
		return ef;
	}




	/// <summary>
	/// Label first, then binding, so the label width is known when the control is opened and laid
	/// out.
	/// </summary>
	public static UI_EditFrame Create(Transform parent , string textContent,object editObject,string editName)
	{
		UI_EditFrame ef = Create(parent);
		ef.SetTextContent(textContent);
		ef.ValueEdit(editObject,editName);
		return ef;
	}

	public static UI_EditFrame Create(Transform parent,string textContent)
	{
		UI_EditFrame ef = Create(parent);
		ef.SetTextContent(textContent);
		return ef;
	}



	public static UI_EditFrame Create(Transform parent)
	{
		UI_EditFrame ef = OBJ.CreateUI("UI/UI_EditFrame",parent).GetComponent<UI_EditFrame>();

		// A frame nested inside another frame is anchored to the parent's right edge at mid
		// height, so it sits after the parent row.
		if(parent.GetComponent<UI_EditFrame>())
		{
			ef.rt.anchorMin = new Vector2(1,0.5f);
			ef.rt.anchorMax = new Vector2(1,0.5f);
		}

		//对象初始化
		ef.rt.anchoredPosition = Vector2.zero;
		// The node starts with zero size; the Open methods give it its width.
		ef.editNodeRt.sizeDelta  = Vector2.zero;
		return ef;
	}
	
}
