/*
 * Lets the user pick an image or audio clip, either by URL or through a local file dialog,
 * downloads it with WWW, and hands the result to whichever callback the caller registered. The
 * panel is one reused instance. Each public Create overload clears both events and then sets
 * exactly one, and that choice switches the suffix check, the dialog filter and the result
 * handling between sprite and audio mode. URLLoad and LocalLoad both start the Load coroutine,
 * which polls the request and passes the finished request to LoadEnd. Close only hides the object
 * so a later Create can reactivate it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Runtime.InteropServices;
using System.IO;

public class UI_AddResourcePanel : MonoBehaviour
{

    public delegate void D_AddSpriteEnd(Sprite sp);
    public event D_AddSpriteEnd De_AddSpriteEnd;
    public delegate void D_AddAudioEnd(AudioClip ac, byte[] data, string suffix);
    public event D_AddAudioEnd De_AddAudioEnd;

    public Text info;
    public InputField URLInputField;
    public Button URLButton;
    public Image image;

    private string loadType = null;

    private Sprite sprite;
    private AudioClip ac;

    static UI_AddResourcePanel instance;

    /// <summary>
    /// The mode is inferred from which event has a subscriber, so it relies on Create having set
    /// only one of them.
    /// </summary>
    private bool isSprite
    {
        get { return De_AddSpriteEnd != null; }
    }

    private bool isAudio
    {
        get { return De_AddAudioEnd != null; }
    }

    public void URLLoad()
    {
        if (URLInputField.text.Length < 3)
        {
            info.text = "链接长度不科学！";
            info.color = Color.red;
            return;
        }
        // The suffix is everything after the last dot, e.g. "a.com/x.png" gives "png". With no dot
        // it stays null and fails both checks. Comparison is case-sensitive, so "PNG" is rejected.
        int index = URLInputField.text.LastIndexOf('.');
        string s = null;
        if (index >= 0) s = URLInputField.text.Substring(index + 1, URLInputField.text.Length - index - 1);
        if ((isAudio && s != "wav" && s != "mp3" && s != "ogg"))
        {
            info.text = "链接后缀必须是 mp3、wav、ogg 中的一个！";
            info.color = Color.red;
            return;
        }
        if ((isSprite))
        {
            Debug.Log(s + "===" + (s == "jpeg"));

            if ((s != "jpg" && s != "png" && s != "jpeg"))
            {
                info.text = "链接后缀必须是 jpg、jpeg、png 中的一个！";
                info.color = Color.red;
                return;
            }
        }
        
        // Load is started without a path, so it reads the URL from the input field itself.
        loadType = "URL";
        StartCoroutine(Load());
    }

    void Start()
    {
        URLInputField.onValueChanged.AddListener(OnURLInput);
    }

    /// <summary>
    /// Keeps the URL button clickable only while the field holds text.
    /// </summary>
    private void OnURLInput(string value)
    {
        if (value != string.Empty)
        {
            URLButton.interactable = true;
        }
        else
        {
            URLButton.interactable = false;
        }
    }

    public void LocalLoad()
    {
        loadType = "Local";
        OpenFileName ofn = new OpenFileName();
        ofn.structSize = Marshal.SizeOf(ofn);
        if (De_AddSpriteEnd != null)
        {
            ofn.title = "选择图片";
            ofn.filter = "Sprite Files(*.jpg,*.png)\0*.jpg;*.png";
        }
        else if(De_AddAudioEnd != null)
        {
            ofn.title = "选择音乐";
            ofn.filter = "Audio Files(*.mp3,*.ogg,*.wav)\0*.mp3;*.ogg;*.wav";
        }        
        // The preallocated 256- and 64-character buffers limit how long a returned path and title
        // may be, and the max fields report those lengths.
        ofn.file = new string(new char[256]);
        ofn.maxFile = ofn.file.Length;
        ofn.fileTitle = new string(new char[64]);
        ofn.maxFileTitle = ofn.fileTitle.Length;
        ofn.initialDir = Application.dataPath;
        ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000008;

        // On a true result the chosen path in ofn.file is turned into a file URL, so local and
        // remote files go through the same WWW loader.
        if (DllTest.GetOpenFileName(ofn))
        {
            StartCoroutine(Load("file://" + ofn.file));
        }
    }

    /// <summary>
    /// Checks the request once per frame. An error ends the loop with a message; otherwise progress
    /// is shown until the request is done, and then LoadEnd runs once.
    /// </summary>
    IEnumerator Load(string path = null)
    {
        if (path == null)
        {
            path = URLInputField.text;
        }

        WWW www = new WWW(path);
        while (true)
        {
            if (www.error != null)
            {
                info.text = "加载时发生错误:" + www.error;
                info.color = Color.red;
                break;
            }
            else
            {
                info.text = "加载进度:" + www.progress;
                info.color = Color.blue;
                if (www.progress >= 1 && www.isDone)
                {
                    info.text = "加载完成！";
                    LoadEnd(www);
                    break;
                }
            }

            yield return null;
        }
    }

    private void LoadEnd(WWW www)
    {
        if (www.bytes.Length <= 0)
        {
            info.text = "加载失败！";
            info.color = Color.red;
            return;
        }
        try
        {
            // The sprite covers the whole texture with its pivot at the centre, e.g. a 256x128
            // image gives a 256x128 rect.
            if (isSprite && www.texture)
            {
                sprite = Sprite.Create(www.texture, new Rect(new Vector2(0, 0), new Vector2(www.texture.width, www.texture.height)), new Vector2(0.5f, 0.5f));

                OnClickAddButton();
            }
            else if (isAudio && www.GetAudioClip())
            {
                ac = www.GetAudioClip();
                if (De_AddAudioEnd != null)
                {
                    // The extension comes from the request URL and includes the dot, such as
                    // ".ogg". It is passed with the raw bytes so the receiver also gets the
                    // original file data.
                    De_AddAudioEnd(ac, www.bytes, Path.GetExtension(www.url));
                }
                OnClickAddButton();
            }
        }
        catch (System.Exception e)
        {
            info.text = "无法读取该文件！" + e;
            info.color = Color.red;
        }
        
        info.text = "无法读取该文件！";
        info.color = Color.red;
    }

    /// <summary>
    /// In audio mode the sprite event is null, so this only closes the panel. In sprite mode it
    /// hands over the sprite created last.
    /// </summary>
    public void OnClickAddButton()
    {
        if (De_AddSpriteEnd != null)
        {
            De_AddSpriteEnd(sprite);
        }
        Close();
    }

    private static UI_AddResourcePanel Create(Transform parent)
    {
        // The first call instantiates the prefab under the given parent. Later calls reuse the
        // hidden instance and only reactivate it, leaving its parent unchanged.
        if (!instance)
        {
            instance = OBJ.CreateUI("UI/GameEditor/UI_AddResourcePanel", parent).GetComponent<UI_AddResourcePanel>();
        }
        else
        {
            instance.gameObject.SetActive(true);
        }
        instance.info.text = string.Empty;
        // Both events are cleared so subscribers from an earlier use cannot fire or decide the
        // mode.
        instance.De_AddAudioEnd = null;
        instance.De_AddSpriteEnd = null;
        return instance;
    }

    public static UI_AddResourcePanel Create(Transform parent, D_AddSpriteEnd callback)
    {
        UI_AddResourcePanel uiarp = Create(parent);
        uiarp.De_AddSpriteEnd = callback;
        return uiarp;
    }

    public static UI_AddResourcePanel Create(Transform parent, D_AddAudioEnd callback)
    {
        UI_AddResourcePanel uiarp = Create(parent);
        uiarp.De_AddAudioEnd = callback;
        return uiarp;
    }

    public void Close()
    {
        Debug.Log(1234); 
        gameObject.SetActive(false);
    }
}
