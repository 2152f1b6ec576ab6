/*
 * Lists every animation entry from the game data's animation array as a button under rootNode,
 * labelled with the entry's name and shown with the first sprite of the first element of its
 * aidArray. Create attaches the component to an existing node and registers AnimationData as its
 * type. Init then binds the panel to that same array, and UpdateData rebuilds the list from it.
 */
using UnityEngine;

public class UI_ObjectSelectPanel_AnimationData : UI_ObjectSelectPanel_Root
{

    public override void UpdateData()
    {
        base.UpdateData();
        AnimationData[] adArray = GameData.GetInstance().ada.adArray;
        for (int i = 0; i < adArray.Length; i++)
        {
            AnimationData ad = adArray[i];
            AddAnimationData(ad);
        }
    }
    protected override void AddData(object data)
    {
        AnimationData ad = (AnimationData)data;
        AddAnimationData(ad);
    }

    protected override void UpdateData(UI_ButtonNode bn, object data)
    {
        UpdateAniamtionData(bn, (AnimationData)data);
    }

    void AddAnimationData(AnimationData ad)
    {
        UI_ButtonNode bn = rootNode.Add(ad.name, ad);
        UpdateAniamtionData(bn, ad);
    }

    void UpdateAniamtionData(UI_ButtonNode bn, AnimationData ad)
    {
        bn.SetText(ad.name);
        // Each nested check guards one level. An entry with no aidArray, an empty one, or a first
        // element without sprites keeps the node's current sprite and only gets its text and
        // object data set.
        if (ad.aidArray != null)
        {
            if (ad.aidArray.Length > 0)
            {
                if (ad.aidArray[0].GetSpriteArray() != null)
                {
                    if (ad.aidArray[0].GetSpriteArray().Length > 0)
                    {
                        bn.SetSprite(ad.aidArray[0].GetSpriteArray()[0]);
                    }
                }
            }
        }
        UpdateObjectData(bn, ad);
    }

    public static UI_ObjectSelectPanel_AnimationData Create(UI_ButtonNode rootNode)
    {
        UI_ObjectSelectPanel_AnimationData self = rootNode.gameObject.AddComponent<UI_ObjectSelectPanel_AnimationData>();
        self.rootNode = rootNode;
        self.AddDataType(typeof(AnimationData));
        return self;
    }

    protected override void Init()
    {
        base.Init();
        SetDataArray(GameData.GetInstance().ada);
    }
}
