/*
 * Groups selectable objects into tags stacked vertically inside Content, keeping one set of tags
 * per type name. Load swaps sets: Clear stores the visible tags under the current type and hides
 * them, and a cached set for the new type is shown again. Add files each object under its UnitData
 * classify or under "ALL", creating the tag if needed, and Sort restacks the tags and resizes
 * Content. Clicking a frame highlights it and raises E_OnClick; SelectObject does the same from
 * code after scrolling to the frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_ObjectSelectPanel : MonoBehaviour
{
    public string currentType;
    public RectTransform Content;
    public UI_ObjectSelectFrame currentObjectSelectFrame;
    List<UI_ObjectSelectTag> tagList = new List<UI_ObjectSelectTag>();
    /// <summary>
    /// Tags cached per type name. Clear fills it so Load can show them again without recreating
    /// them.
    /// </summary>
    Dictionary<string, List<UI_ObjectSelectTag>> dic = new Dictionary<string, List<UI_ObjectSelectTag>>();
    public delegate void D_OnClick(UI_ObjectSelectFrame osf);
    public event D_OnClick E_OnClick;
    public bool Load(string typeName)
    {

        // Loading the current type again changes nothing and reports success.
        if (currentType.Equals(typeName))
        {
            return true;
        }
        else
        {
            Clear();

            if (dic.ContainsKey(typeName))
            {
                List<UI_ObjectSelectTag> usftList = dic[typeName];
                for (int i = 0; i < usftList.Count; i++)
                {
                    usftList[i].gameObject.SetActive(true);
                    tagList.Add(usftList[i]);
                }
                currentType = typeName;
                Sort();
                return true;
            }
            else
            {
                // With no cache for this type, the view stays empty and false is returned.
                // currentType still switches, so tags added next and the next Clear belong to it.
                currentType = typeName;
                return false;
            }            
        }
    }

    public void Clear()
    {
        // The visible tags are copied into a list for the current type, reusing the cached list if
        // one exists, before they are hidden and tagList is emptied.
        if (!dic.ContainsKey(currentType))
        {
            List<UI_ObjectSelectTag> usftList = new List<UI_ObjectSelectTag>();

            for (int i = 0; i < tagList.Count; i++)
            {
                usftList.Add(tagList[i]);
            }
            dic.Add(currentType, usftList);
        }
        else
        {
            List<UI_ObjectSelectTag> usftList = dic[currentType];
            usftList.Clear();

            for (int i = 0; i < tagList.Count; i++)
            {
                usftList.Add(tagList[i]);
            }
            dic[currentType] = usftList;
        }
       
        for (int i = 0; i < tagList.Count; i++)
        {
            tagList[i].gameObject.SetActive(false);
        }
        tagList.Clear();
    }

    public UI_ObjectSelectTag AddTag(string name)
    {
        UI_ObjectSelectTag ust = UI_ObjectSelectTag.Create(name, Content);
        ust.E_OnClickTag += new UI_ObjectSelectTag.D_OnClickTag(OnClickTag);
        ust.E_OnClick += OnClick;
        tagList.Add(ust);
        return ust;
    }

    UI_ObjectSelectTag GetObjectSelectTag(string tag)
    {
        for (int i = 0; i < tagList.Count; i++)
        {
            if (tagList[i].tag.Equals(tag))
            {
                return tagList[i];
            }
        }
        return null;
    }

    public void UpdateObjectSelectFrame(UI_ExtendedAttributesFrame eaf)
    {
        // The frame is refreshed only when the edited object is the selected frame's object. If
        // its classify now maps to a different tag, created if missing, the frame moves there.
        if (currentObjectSelectFrame && eaf.Obj == currentObjectSelectFrame.obj)
        {
            currentObjectSelectFrame.Set();

            UI_ObjectSelectTag ost = GetTag(GetObjTag(eaf.Obj));
            if (currentObjectSelectFrame.ost != ost)
            {
                currentObjectSelectFrame.SetTag(ost);
            }
        }
        Sort();
    }

    public UI_ObjectSelectTag GetTag(string tag)
    {
        UI_ObjectSelectTag ost =GetObjectSelectTag(tag);
        if (!ost)
        {
            ost = AddTag(tag);
        }
        return ost;
    }

    /// <summary>
    /// Objects that are not UnitData all share the "ALL" tag.
    /// </summary>
    string GetObjTag(object obj)
    {
        if (obj is UnitData)
        {
                return ((UnitData)obj).classify;                     
        }
        return "ALL";
    }

    public void Add(object obj)
    {
        string tag = GetObjTag(obj);
        UI_ObjectSelectTag ost = GetTag(tag);
        ost.Add(obj);
        Sort();
    }

    void Sort()
    {
        // Tags are stacked downward from the first tag's position: each later tag's y is the first
        // tag's y minus the heights of all tags before it. For example, a first tag at 0 with
        // heights 40 and 100 puts the second at -40 and the third at -140. Each tag's x is left
        // unchanged.
        Vector2 pos = Vector2.zero;

        for (int i = 0; i < tagList.Count; i++)
        {
            if (i == 0)
            {
                pos = tagList[i].GetComponent<RectTransform>().anchoredPosition;
            }
            else
            {
                pos -= tagList[i - 1].GetSize();
                tagList[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(tagList[i].GetComponent<RectTransform>().anchoredPosition.x, pos.y);
            }
        }
        if (tagList.Count > 0)
        {
            // Content height becomes the last tag's height plus the distance of its y from zero,
            // e.g. 60 at -140 gives 200. With no tags the size is left unchanged.
            pos = Content.sizeDelta;
            pos.y = tagList[tagList.Count - 1].GetSize().y + Mathf.Abs(tagList[tagList.Count - 1].GetComponent<RectTransform>().anchoredPosition.y);
            Content.sizeDelta = pos;
        }
    }

    void OnClickTag(UI_ObjectSelectTag ost)
    {
        Sort();
    }

    public void SelectObject(object obj)
    {
        // Scroll offset summed over the tags up to and including the one that holds obj.
        float size = 0;
        for (int i = 0; i < tagList.Count; i++)
        {
            int x;
            UI_ObjectSelectFrame osf = tagList[i].GetObjectSelectFrame(obj,out x);
            // Each tag adds its own height plus x times its grid frame height, with x as returned
            // by GetObjectSelectFrame. The search stops at the first tag holding obj, and nothing
            // changes if no tag holds it.
            size += x * tagList[i].GetGridFrameSize().y + tagList[i].GetComponent<RectTransform>().sizeDelta.y;
            if (osf)
            {
                Content.anchoredPosition = new Vector2(Content.anchoredPosition.x, size);
                if (tagList[i])
                {
                    OnClick(osf);
                }                
                return;
            }
        }
    }

    void OnClick(UI_ObjectSelectFrame osf) {

        // The previous selection is restored to full opacity before the new frame is dimmed to
        // half alpha, so only one frame looks selected at a time.
        if (currentObjectSelectFrame)
        {
            currentObjectSelectFrame.image.color = new Color(1, 1, 1, 1);
            currentObjectSelectFrame.text.color = new Color(0, 0, 0, 1);
        }
        currentObjectSelectFrame = osf;
        currentObjectSelectFrame.image.color = new Color(1, 1, 1, 0.5f);
        currentObjectSelectFrame.text.color = new Color(0, 0, 0, 0.5f);
        if (E_OnClick != null)
        {
            E_OnClick(osf);
        }

    }
}
