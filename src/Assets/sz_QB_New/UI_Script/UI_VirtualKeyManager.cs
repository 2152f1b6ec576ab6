using UnityEngine;

// 虚拟按键管理器(手机上的虚拟按键)
public class UI_VirtualKeyManager : MonoBehaviour
{
    public static UI_VirtualKeyManager Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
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
