/*
 * Shows one game skin as a selectable box. Create binds the skin, stores the selection callback
 * and applies the lock rules in Unlock, which runs again on each OnEnable. The apply button
 * reports back through the callback. The color button opens a choice panel built from colorDic,
 * and a pick there recolors the skin and re-runs SetGameSkin. Hidden skins that become activated
 * fade in over one second through Update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_SkinBox : MonoBehaviour
{
    public delegate void D_OnSelect(UI_SkinBox sb);

    /// <summary>
    /// The field initializer for colorDic runs before this body, so the dictionary already exists
    /// here; its keys become the color panel's entries in the order added.
    /// </summary>
    public UI_SkinBox() {
	colorDic.Add("默认", Color.white);
	colorDic.Add("黑", Color.black);
	colorDic.Add("蓝", Color.blue);
	colorDic.Add("青", Color.cyan);
	colorDic.Add("灰", Color.gray);
	colorDic.Add("绿", Color.green);
	colorDic.Add("洋红", Color.magenta);
	colorDic.Add("红", Color.red);
	colorDic.Add("黄", Color.yellow);
    }

    public Button button;
    public Button colorButton;
    public Image colorImage;
    public Text label;
    public Text text;
    public Image image;

    private GameSkinManager.GameSkin gs;
    private D_OnSelect callback;

    public GameSkinManager.GameSkin GS {
        get { return gs; }
    }

    public static UI_SkinBox Create(Transform parent, GameSkinManager.GameSkin gs, D_OnSelect callback) {
        UI_SkinBox a = OBJ.CreateUI("UI/UI_SkinBox", parent).GetComponent<UI_SkinBox>();
        a.SetGameSkin(gs);
        a.callback = callback;
        a.Unlock();
        return a;
    }

    void OnEnable() {
	Unlock();
    }

    private float alphaTime = 0;
    private void SetAlpha(float a) {
	Color c = image.color;
	c.a = a;
	image.color = c;

	c = label.color;
	c.a = a;
	label.color = c;
    }

    void Update() {
	if(alphaTime > 0) {
	    alphaTime -= Time.deltaTime;
	    
	    // alphaTime starts at 1, so after 0.25 s it is 0.75 and alpha is 0.25; the final
	    // SetAlpha(1) covers a frame that overshoots below zero.
	    SetAlpha(1 - alphaTime);
	    if(alphaTime <= 0) {
		SetAlpha(1);	
	    }
	}
    }

    private void Unlock() {
	// 解锁 机制
	if(gs == null) {
	    // Calls from OnEnable before SetGameSkin has run end here.
	    return;
	}

	if(gs.isHide) {
	    if(gs.isActivate) {
		alphaTime = 1;
		SetAlpha(0);
		gameObject.SetActive(true);
	    }else{
		gameObject.SetActive(false);
	    }
	}

	// The box is locked when the achievement level is below gs.al: both buttons are disabled, the
	// swatch is hidden and the button shows the required level in smaller, faded text. Otherwise
	// the normal apply label returns. A gs.al of zero or less skips this block.
	if(gs.al > 0) {
	    int level = AchievementSystem.GetInstance().GetLevel();
	    if(level < gs.al) {
		button.interactable = false;
		colorButton.interactable = false;
		colorImage.gameObject.SetActive(false);

		Text t = button.GetComponentInChildren<Text>();
		t.text = "成就等级需到达\nLv "+gs.al;
		t.fontSize = 10;
		t.color = new Color(1, 1 ,1 ,0.75f);
	    }else{
		button.interactable = true;
		colorButton.interactable = true;
		
		// The swatch shows only for a non-white color, white being the default entry.
		colorImage.gameObject.SetActive(colorImage.color != Color.white);

		Text t = button.GetComponentInChildren<Text>();
		t.text = "应用";
		t.fontSize = 14;
		t.color = new Color(1, 1 ,1 ,1);
	    }
	}
    }

    private Dictionary<string, Color> colorDic = new Dictionary<string, Color>();

    void Awake() {
        button.onClick.AddListener(OnClick);
        colorButton.onClick.AddListener(OnClickColorButton);
    }

    private void SetGameSkin(GameSkinManager.GameSkin gs) {
        this.gs = gs;

        label.text = gs.name;
	text.text = gs.text;

	UnitAnimation ua = image.gameObject.GetComponent<UnitAnimation>();

	SetGameSkinColor(gs.color);
        if(gs.ad != null) {
	    ua.SetAnimationData(gs.ad);
	}

	GameSkinManager.GameSkinData data = GameSkinManager.GameSkinData.Create(gs);

	// Each call saves the skin's data under a key built from its name, so colors picked through
	// OnSelectColor are stored as well.
	InternalData.Save("[GSD_"+data.name+"]", data);

	colorButton.gameObject.SetActive(gs.useColor);
    }

    private void OnClick() {
        if (callback != null) {
            callback(this);
        }
    }

    private void OnClickColorButton() {
        if(gs != null) {
            UI_SelectBoxPanel a = UI_SelectBoxPanel.Create("选择颜色");
            
            foreach (var c in colorDic.Keys) {
                UI_SelectBox sb = a.Add(c);
                sb.SetValue(colorDic[c]);
            }
            a.E_OnSelect += OnSelectColor;

            a.AddCanacel();
        }
    }

    private void OnSelectColor(UI_SelectBox sb) {
	if(sb.GetValue() is Color) {
	    gs.SetColor((Color)sb.GetValue());
	    SetGameSkin(gs);
	}
    }

    public void SetGameSkinColor(Color c) {
	if(gs == null) {
	    return;
	}

	gs.SetColor(c);
	colorImage.color = c;
    }
}
