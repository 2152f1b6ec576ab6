/*
 * Downloads one game from the server into a staging area and moves it to downPath at the end,
 * showing progress and errors in contentText. Create clears the old staging folder for the ID,
 * sends the first request and hands Download the replies. Download writes each received file and
 * asks for the next one until a reply has no file; DownEnd then moves the folder and calls the
 * callback. The game is paused while the panel is enabled in a game scene.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// 服务器下载面板：从服务器下载游戏文件，显示下载进度
// 协议：先发送 [GFT_DATA](content=游戏ID, url=服务器路径)，之后每收到一个文件(jti.fti)就发送 [GFT_DATA](content=null) 请求下一个，
// 收到没有 fti 的回复表示下载结束，content 为 "X" 或 "N" 表示失败
public class UI_ServerDownPanel : MonoBehaviour
{
    public delegate void D_OnDownEnd(UI_ServerDownPanel sdp);

    public Text labelText;
    public Text contentText;
    public Button closeButton;

    // 下载结束后自动关闭
    public bool autoClose;

    private D_OnDownEnd callback;
    private string id;
    private string downPath;
    private bool isDownEnd;

    void Awake()
    {
        closeButton.onClick.AddListener(OnClickCloseButton);
    }

    void OnEnable()
    {
        if (Scene.IsGameScene)
        {
            Game.Pause();
        }
    }

    void OnDisable()
    {
        if (Scene.IsGameScene)
        {
            Game.Recovery();
        }
    }

    public static UI_ServerDownPanel Create(string id, string downPath, D_OnDownEnd callback)
    {
        return Create(null, id, downPath, callback);
    }

    public static UI_ServerDownPanel Create(string serverPath, string id, string downPath, D_OnDownEnd callback)
    {
        UI_ServerDownPanel sdp = OBJ.CreateUI("UI/UI_ServerDownPanel", null).GetComponent<UI_ServerDownPanel>();
        UI_Panel.Create(sdp.transform, UI_Panel.PanelMode.Common);
        sdp.id = id;
        sdp.downPath = downPath;
        sdp.callback = callback;
        sdp.SetLabel("下载游戏");
        sdp.contentText.text = "连接服务器中...";

        // 清除上次未完成的下载
        string dcf = Data.ServerDownloadPath_DCF + "/AG_" + id;
        if (Directory.Exists(dcf))
        {
            Directory.Delete(dcf, true);
        }

        JsonTI jti = new JsonTI();
        jti.type = "[GFT_DATA]";
        jti.content = id;
        jti.url = serverPath;
        ClientControl.Send(jti, sdp.Download);
        return sdp;
    }

    public void SetLabel(string label)
    {
        labelText.text = label;
    }

    private void Download(JsonTI jti)
    {
        // Unity's overloaded null check drops a reply that arrives after the panel was destroyed.
        if (this == null)
        {
            return;
        }
        // A failure leaves the panel open with the message and sends no further request, so
        // isDownEnd stays false and closing then calls ClientControl.Close.
        if (jti.content == "X" || jti.content == "N" || jti.error != null)
        {
            contentText.text = "<color=red>下载失败！</color>" + (jti.error != null ? "\n" + jti.error : string.Empty);
            return;
        }
        if (jti.fti != null)
        {
            try
            {
                WriteFile(jti.fti);
            }
            catch (Exception ex)
            {
                contentText.text = "<color=red>下载失败！</color>\n" + ex.Message;
                return;
            }
            contentText.text = "下载中：" + (int)(jti.fti.schedule * 100) + "%";
            // Only a reply that carried a file triggers the next request. Progress comes from
            // fti.schedule; for example, 0.425 shows 42%.
            ClientControl.Send("[GFT_DATA]", null, Download);
        }
        else
        {
            DownEnd();
        }
    }

    private void WriteFile(FileTransferInfo fti)
    {
        string file = Data.ServerDownloadPath_DCF + "/" + fti.FullPath;
        // A path rejected here throws, and Download reports that as a download failure.
        if (!UI_GameFielSelectPanel.IsInsideFolder(Data.ServerDownloadPath_DCF, file))
        {
            throw new IOException("文件路径超出下载目录：" + fti.FullPath);
        }
        if (fti.isDirectory)
        {
            Directory.CreateDirectory(file);
        }
        else
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // A file entry with neither data nor value gets only its folder created.
            if (fti.data != null)
            {
                File.WriteAllBytes(file, fti.data);
            }
            else if (fti.value != null)
            {
                File.WriteAllText(file, fti.value);
            }
        }
    }

    // 下载完成：把下载的文件移动到目标路径
    private void DownEnd()
    {
        string dcf = Data.ServerDownloadPath_DCF + "/AG_" + id;
        // If nothing was staged under AG_id, downPath is left untouched but the download still
        // counts as finished.
        if (Directory.Exists(dcf))
        {
            // The old target is deleted first because Directory.Move fails when the destination
            // exists.
            if (Directory.Exists(downPath))
            {
                Directory.Delete(downPath, true);
            }
            string parent = Path.GetDirectoryName(Path.GetFullPath(downPath));
            Directory.CreateDirectory(parent);
            Directory.Move(dcf, downPath);
        }
        isDownEnd = true;
        contentText.text = "<color=green>下载完成！</color>";
        if (callback != null)
        {
            callback(this);
        }
        // The callback may already have destroyed the panel, so this is checked before Close.
        if (autoClose && this != null)
        {
            Close();
        }
    }

    private void OnClickCloseButton()
    {
        // Closing before the end also calls ClientControl.Close(false); after DownEnd, only the
        // panel is destroyed.
        if (!isDownEnd)
        {
            // 取消下载
            ClientControl.Close(false);
        }
        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
