/*
 * Pages the skin boxes six at a time in a grid and applies the chosen skin to a shared widget.
 * While the panel is open, the widget is reparented into it, and on close it goes back to its
 * earlier parent. Start builds the boxes once; later enables can add hidden skins that the server
 * has since activated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_SkinPanel : MonoBehaviour
{
    public UI_Widget widget;
    public GridLayoutGroup grid;
    public Button leftButton;
    public Button rightButton;

    private List<UI_SkinBox> sbList_All = new List<UI_SkinBox>();
    private List<UI_SkinBox> sbList = new List<UI_SkinBox>();

    private int cn;
    private int mn;

    private Transform initWidgetParent;

    public UI_SkinPanel()
    {
    }

    public void OpenOrClose()
    {
        if (gameObject.activeSelf) {
            widget.transform.SetParent(initWidgetParent);

            gameObject.SetActive(false);
        } else {
	    initWidgetParent = widget.transform.parent;

            widget.transform.SetParent(transform);

            gameObject.SetActive(true);
        }
    }

    void Update()
    {
        // Update runs only while the panel is active, so Escape here only closes it.
        if (XInput.IsPressEscKey(0)) {
            OpenOrClose();
        }
    }

    private void Load()
    {
	List<GameSkinManager.GameSkin> gsList = GameSkinManager.GetInstance().GSList;
	for(int i = 0;i<gsList.Count;i++) {
	    AddSkinBox(UI_SkinBox.Create(grid.transform, gsList[i], OnSelect));
	}
    }

    private void AddSkinBox(UI_SkinBox sb) {
	// sbList holds the pageable boxes (not hidden, or activated); sbList_All holds every box.
	if(sb.GS.isHide == false || sb.GS.isActivate == true) {
	    sbList.Add(sb);
	}

	sbList_All.Add(sb);
    }

    private void OnClickLeftButton()
    {
        SetCN(cn - 1);
    }

    private void OnClickRightButton()
    {
        SetCN(cn + 1);
    }

    private void SetCN(int cn)
    {
        this.cn = cn;

        // mn is the last page index: 14 boxes give 14/6-1 = 1, plus one for the remainder, so
        // pages 0 to 2, with the last showing boxes 12 and 13.
        mn = sbList.Count / 6 - 1;
        if (sbList.Count % 6 > 0) {
            mn++;
        }

	leftButton.gameObject.SetActive(cn > 0);
	rightButton.gameObject.SetActive(cn < mn);

	int min = cn * 6;
	int max = min + 6;
	for (int i = 0; i < sbList.Count; i++) {
	    sbList[i].gameObject.SetActive(i >= min && i < max);
	}
    }

    private void OnSelect(UI_SkinBox sb) {
        GameSkinManager.GetInstance().SetCurrentGameSkin(sb.GS);

        widget.SetColor(sb.image.color);
        widget.ReplaceSprite(sb.image.sprite, -1);
    }

    void Start()
    {
        Load();
	SetCN(0);

	leftButton.onClick.AddListener(OnClickLeftButton);
	rightButton.onClick.AddListener(OnClickRightButton);
    }

    void OnEnable()
    {
	if(GameSkinManager.GetInstance().Load_Server() == true) {
	    // On the first enable Start has not yet run, so both lists are empty and nothing is added.
	    if(sbList_All.Count != sbList.Count) {
		for(int i = 0;i<sbList_All.Count;i++) {
		    if(sbList_All[i].GS.isHide == true && sbList_All[i].GS.isActivate == true && !sbList.Contains(sbList_All[i])) {
			sbList.Add(sbList_All[i]);
		    }
		}
	    }
	}
    }
}
