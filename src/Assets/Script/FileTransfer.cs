/*
 * Uploads a game folder to the server one entry per request. Create flattens the folder into a
 * list and sends a directory request that creates the server-side game folder. Each reply then
 * calls Send, which reads and sends the next entry, so requests go strictly one after another. The
 * last entry is flagged isEnd, and its reply goes to SendEnd instead of Send. An info box shows
 * progress, and closing it closes the client connection, which ends the chain.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Security.Cryptography;

/// <summary>
/// One upload entry, either a file with its bytes or a directory, placed on the server by a
/// '/'-separated relative path plus a name.
/// </summary>
public class FileTransferInfo
{
    /// <summary>
    /// Set only on the last entry sent, so the server knows the upload is complete.
    /// </summary>
    public bool isEnd;
    public string lastWriteTime;
    public string path;
    public string name;
    public float schedule;
    public bool UCF = true;
    /// <summary>
    /// Filled by Send just before the entry is sent, and Json.NET writes a byte array as a base64
    /// string. It stays null for directories and for a file that does not exist.
    /// </summary>
    public byte[] data;
    /// <summary>
    /// For example, path "AG_g1/Sprite" and name "a.png" give "AG_g1/Sprite/a.png". A null path
    /// marks an entry at the root, and then only the name is returned.
    /// </summary>
    [JsonIgnore]
    public string FullPath { get
        {
            if(path == null)
            {
                return name;
            }
            return path + "/" + name;
                
        } }
    /// <summary>
    /// Absolute local path, used only to read the file. JsonIgnore keeps it out of the request.
    /// </summary>
    [JsonIgnore]
    public string fullPath;
    public bool isDirectory;
    public string value;
}

public class FileTransfer
{
    /// <summary>
    /// Filled depth first: a folder's files come before its subfolders, and each subfolder entry
    /// comes directly before its own contents.
    /// </summary>
    private List<FileTransferInfo> ftiList = new List<FileTransferInfo>();
    public string name;
    /// <summary>
    /// Index of the next entry to send. It rises once per reply handled by Send.
    /// </summary>
    public int currentCount;
    public float schedule;
    private UI_InfoBox ib;
    public ClientControl.D_Callback_JTI De_OnSendEnd;
    public static FileTransfer Create(string path)
    {
        Debug.Log(path + "---------");
        if (path == null) return null;
        FileTransfer ft = new FileTransfer();
        // For "D:/GameFile/跳跳乐" the name is "跳跳乐" and the root passed on is "D:/GameFile/", so
        // every listed entry path starts with "跳跳乐".
        ft.name = Path.GetFileNameWithoutExtension(path);

        ft.ftiList.Clear();
        ft.AddAllFileTransferInfo(path, path.Replace(ft.name, string.Empty));
        // This first request only creates the server folder. Its name is the same string that Send
        // puts in place of the game name in each entry path.
        JsonTI jti = new JsonTI();
        jti.fti = new FileTransferInfo();
        jti.type = "<GFT>";
        jti.fti.isDirectory = true;
        jti.fti.name = Data.GameFilePrefix + GameData.GetInstance().gid.id;
        // The reply to this request starts the chain in Send.
        ClientControl.Send(jti, ft.Send);
        ft.ib = UI_InfoBox.Create("上传游戏", "连接服务器中...");
        ft.ib.E_OnClose += ft.OnCloseInfoBox;
        return ft;
    }
    private void OnCloseInfoBox()
    {
        // Dropping the connection stops further replies, so the remaining entries are never sent.
        ClientControl.Close(false);
    }
    private void Send(JsonTI jti)
    {
        // An error reply ends the chain, because no further request is sent.
        if(jti.error != null && ib != null)
        {
            ib.SetLabel("<color=red>上传失败</color>");
            ib.SetContent(jti.error);
            return;
        }
        // A reply carrying content also returns without sending the next entry.
        if(jti.content != null)
        {
            if(Scene.IsEditorScene && UI_Aikesi.Instance.CurrentTextContent != null)
            {
                UI_Aikesi.Instance.CurrentTextContent.content = jti.content;
            }
            return;
        }
        // Once every entry is sent, a further reply does nothing. An empty list, for example from
        // a folder that does not exist, sends nothing after the folder request, and SendEnd is
        // never reached.
        if (currentCount < ftiList.Count )
        {
            FileTransferInfo fti = ftiList[currentCount];
            if (!fti.isDirectory)
            {
                FileStream fs = null;
                try
                {
                    // A missing file leaves data null. A read error is only logged. Either way the
                    // entry is still sent.
                    if (File.Exists(fti.fullPath))
                    {
                        fs = new FileStream(fti.fullPath, FileMode.Open);
                        fti.data = new byte[fs.Length];
                        fs.Read(fti.data, 0, (int)fs.Length);
                        fs.Close();
                        fs.Dispose();
                    }
                }
                catch (Exception ee)
                {
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                    }
                    Debug.LogError("读取文件流发生错误：" + ee.Message);
                }
            }
            // The reply object is reused as the next request, with its type and entry overwritten.
            jti.type = "<GFT>";
            jti.fti = fti;
            if(jti.fti.path != null)
            {
                // This puts the server folder name in place of the local game name, e.g.
                // "跳跳乐/Sprite" becomes the prefixed id followed by "/Sprite".
                jti.fti.path = jti.fti.path.Replace(name, Data.GameFilePrefix + GameData.GetInstance().gid.id);
            }
            // Computed before the increment, so 4 entries report 0, 0.25, 0.5 and 0.75, and the
            // box shows 75% at most.
            jti.fti.schedule = (float)currentCount / (float)ftiList.Count;
            if(Scene.IsEditorScene&&ib)
            {
                ib.SetContent("当前进度：<color=green>" + (int)(jti.fti.schedule * 100f) + "%</color>\n\n<color=red> - 请等待上传结束再点击确定，否则将取消上传！</color>\n\n如果你卡住了请试试重新上传");
            }
            currentCount++;
            // The entry just taken was the last one, so its reply is routed to SendEnd.
            if(currentCount >= ftiList.Count)
            {
                jti.fti.isEnd = true;
                ClientControl.Send(jti, SendEnd);
            }
            else
            {
                ClientControl.Send(jti, Send);
            }
        }
    }
    private void SendEnd(JsonTI jti)
    {
        // Outside the editor scene this only logs, and De_OnSendEnd is not raised.
        if(Scene.IsEditorScene)
        {
            ib.SetContent("<color=green>上传成功！</color>");
            UI_GameEditor.uploadGameVer = 0;
            UI_GameEditor.uploadGameID = null;
            if (De_OnSendEnd != null)
            {
                De_OnSendEnd(jti);
            }
        }
        Debug.Log("传输结束");
    }
    /// <summary>
    /// Each entry path is the containing folder path with originalPath removed, so entries directly
    /// in the game folder get the game name as their path.
    /// </summary>
    private void AddAllFileTransferInfo(string path,string originalPath = null)
    {
        DirectoryInfo fthisFolder = new DirectoryInfo(path);
        //判断路径是否存在
        //如果不存在则返回
        if (!fthisFolder.Exists)
        {
            return;
        }

        //先把这个目录下的所有文件输出
        FileInfo[] fs = fthisFolder.GetFiles();
        //遍历文件夹
        for (int num = 0; num < fs.Length; num++)
        {

            FileTransferInfo fti = new FileTransferInfo();
            if (originalPath == path)
            {
                fti.path = null;
            }
            else
            {
                fti.path = path.Replace(originalPath,string.Empty);
            }
            fti.name = fs[num].Name;
            fti.isDirectory =false;
            fti.fullPath = fs[num].FullName;
            ftiList.Add(fti);

        }
        //开始一级一级的遍历文件夹里的子文件夹
        DirectoryInfo[] fd = fthisFolder.GetDirectories();
        for (int i = 0; i < fd.Length; i++)
        {

            FileTransferInfo fti = new FileTransferInfo();
            if (originalPath == path)
            {
                fti.path = null;
            }
            else
            {
                fti.path = path.Replace(originalPath, string.Empty);
            }
            fti.name = fd[i].Name;
            fti.isDirectory = true;
            fti.fullPath = fd[i].FullName;
            ftiList.Add(fti);


            // Backslashes in FullName become '/', the separator used in entry paths, before
            // recursing.
            AddAllFileTransferInfo(fd[i].FullName.Replace("\\","/"), originalPath);
        }
    }
}
