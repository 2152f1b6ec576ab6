/*
 * Builds the on-screen keys once in Awake, from the first player's key bindings and the saved
 * VirtualKeyInfo. Movement keys sit around a centre at the lower left, and control keys fill two
 * rows from the lower right. Each key gets a computed default layout, plus any saved layout that
 * matches the control's name. When the rocker is enabled, it replaces every movement key and is
 * placed at that same centre.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// 虚拟按键管理器(手机上的虚拟按键)：按玩家的按键(KeyManager)为每个控制按键创建一个虚拟按键(UI_VirtualKey)，
// 移动按键按VirtualKeyInfo使用左右键、十字按键(上下左右)或摇杆(UI_VirtualRocker)
public class UI_VirtualKeyManager : MonoBehaviour
{
    public static UI_VirtualKeyManager Instance;

    public UI_VirtualKey vkPrefab;//按键模板(未激活)
    public UI_VirtualRocker vr;//移动摇杆(未激活)
    public float interval = 100;//按键间距(屏幕像素)

    public List<UI_VirtualKey> vkList = new List<UI_VirtualKey>();

    void Awake()
    {
        Instance = this;
        CreateVirtualKeys();
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void CreateVirtualKeys()
    {
        VirtualKeyInfo info = VirtualKeyInfo.Get();
        // Only the first player's bindings are used.
        Key k = KeyManager.GetInstance().list[0];
        bool useDK = info.UseDirectionKey();
        Vector2 movePos = new Vector2(interval * 2, interval * 1.5f);//左下：移动按键的中心
        int controlIndex = 0;
        for (int i = 0; i < k.kcaArray.Length; i++)
        {
            ControlKey ck = k.GetControlKey(i);
            KeyCode[] kcs = k.kcaArray[i].keyCode;
            // A slot with no key, or whose first key is None, gets no button; only the first key
            // code is used.
            if (kcs == null || kcs.Length <= 0 || kcs[0] == KeyCode.None)
            {
                continue;
            }
            Vector2 pos;
            // Keys up to and including Right in ControlKey are treated as movement keys.
            if (ck <= ControlKey.Right)
            {
                // This reads as useVR || (!useDK && Up or Down). With the rocker every movement
                // key is skipped; without the cross layout only Up and Down are skipped.
                if (info.useVR || !useDK && (ck == ControlKey.Up || ck == ControlKey.Down))
                {
                    continue;//摇杆代替移动按键；不用十字按键时只有左右键
                }
                Vector2 dir = ck == ControlKey.Up ? new Vector2(0, 1) : ck == ControlKey.Down ? new Vector2(0, -1) : ck == ControlKey.Left ? new Vector2(-1, 0) : new Vector2(1, 0);
                // With interval 100 the centre is (200, 150), so Up lands at (200, 250) and Left
                // at (100, 150).
                pos = movePos + dir * interval;
            }
            else
            {
                //右下：控制按键排成两行
                pos = new Vector2(Screen.width - interval * (1 + controlIndex / 2), interval * (1 + controlIndex % 2));
                // With interval 100 and screen width W, indexes 0 and 1 go to (W-100, 100) and
                // (W-100, 200), and indexes 2 and 3 go to (W-200, 100) and (W-200, 200).
                controlIndex++;
            }
            CreateVirtualKey(info, ck, kcs[0], pos);
        }
        if (info.useVR)
        {
            vr.transform.position = movePos;
            vr.transform.localScale = Vector3.one * info.moveVRSizeRatio;
            vr.gameObject.SetActive(true);
        }
    }

    void CreateVirtualKey(VirtualKeyInfo info, ControlKey ck, KeyCode kc, Vector2 pos)
    {
        UI_VirtualKey vk = Instantiate(vkPrefab, transform);
        // The name also serves as the key for finding the saved layout entry.
        vk.name = ck.ToString();
        vk.kc = kc;
        vk.transform.position = pos;
        vk.GetComponentInChildren<Text>(true).text = Tool.GetInfoAttribute(typeof(ControlKey), ck.ToString()).Name;
        vk.gameObject.SetActive(true);
        vk.SetSize(ck <= ControlKey.Right ? info.moveVKSizeRatio : info.controlVKSizeRatio);

        // The default records size 1 and the computed position, which describes the layout before
        // any saved changes.
        VirtualKeyInfo_Single def = new VirtualKeyInfo_Single();
        def.key = vk.name;
        def.size = 1;
        def.pos = VectorData.Create(vk.transform.position);
        vk.SetDefVKI(def);
        //保存过的按键位置、大小和透明度，没有时使用默认值
        VirtualKeyInfo_Single vki = info.vkiList == null ? null : info.vkiList.Find(v => v.key == vk.name);
        if (vki == null)
        {
            vki = new VirtualKeyInfo_Single();
            vki.key = vk.name;
            vki.Copy(def);
        }
        // Alphas come from the current settings, even for saved entries.
        vki.SetDefAlpha(info.defVKAlpha);
        vki.SetClickAlpha(info.clickVKAlpha);
        vk.SetVKI(vki);
        vk.Set();
        vkList.Add(vk);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
