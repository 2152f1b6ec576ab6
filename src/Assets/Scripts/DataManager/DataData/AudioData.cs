/*
 * Holds audio entries that carry either a ready AudioClip or raw file bytes, plus the collection
 * that fills them from built-in clips and audio files on disk. AudioData turns stored bytes into a
 * clip on demand: the first GetAudioClip writes the bytes to a temporary file and starts an
 * asynchronous load, and that load's callback stores the clip. AudioDataArray registers
 * MusicManager's music and sound clips as internal entries. For external data it scans a folder
 * and its subfolders for ogg and wav files, taking clips from ResourceDataManager's cache or
 * queueing them on a FileLoader.
 */
using System;
using UnityEngine;
using System.IO;
/// <summary>
/// 音频数据类
/// </summary>
public class AudioData : ObjectData
{
    AudioClip ac;
    public byte[] data;
    public string suffix;
    bool isLoadData;
    public AudioData()
    {
        name = "自定义音乐";
    }
    public void SetAudioClip(AudioClip ac)
    {
        this.ac = ac;
    }
    public AudioClip GetAudioClip()
    {
        // Bytes are loaded at most once per instance, and only when data exists and no clip is
        // set. The clip stays null until LoadAudioClipEnd runs, so the first call returns null.
        if(data!=null&&ac==null&&!isLoadData)
        {
            LoadAudioClip();
        }
        return ac;
    }
    public void Save(byte[] data, string suffix)
    {
        this.data = data;
        this.suffix = suffix;
    } 
    public void LoadAudioClip()
    {
        isLoadData = true;
        // suffix is appended directly to id, so id A1 with suffix .ogg writes A1.ogg in the
        // temporary cache folder; any existing file at that path is removed first.
        string p = Application.temporaryCachePath + "/" + this.id + this.suffix;
        Debug.Log(p);
        if (File.Exists(p))
        {
            File.Delete(p);
        }
        FileStream fs = new FileStream(p, FileMode.Create);
        BinaryWriter bw = new BinaryWriter(fs);
        bw.Write(data, 0, data.Length);
        bw.Close();
        fs.Close();

        Tool.GetInstance().LoadWWW(new WWW("file://" + p.Replace("/", @"\")), LoadAudioClipEnd);
    }
    public void LoadAudioClipEnd(WWW www)
    {
        Debug.Log("加载结束！"+www.bytes.Length);
        this.ac = www.GetAudioClip();
    }
}

/// <summary>
/// 音频数据数组
/// </summary>
public class AudioDataArray : DataArray
{
    public AudioDataArray()
    {
        SetType<AudioData>();
        this.da = new AudioData[] { };
    }
    /// <summary>
    /// Calls GetAudioClip on each entry after the base load, so byte-backed clips start loading
    /// right away rather than on first use.
    /// </summary>
    public override void LoadData()
    {
        base.LoadData();
        AudioData[] s = GetDataArray<AudioData>();
        for (int i = 0; i < s.Length; i++)
        {
            s[i].GetAudioClip();
        }
    }
    public override void LoadInternalData()
    {
        base.LoadInternalData();
        AudioClip[] m = MusicManager.GetMusicAudioClip();
        for (int i = 0; i < m.Length; i++)
        {
            AudioData ad = new AudioData();
            ad.name = m[i].name;
            ad.classify = "音乐";
            ad.SetAudioClip(m[i]);
            ad.id = ad.name;
            AddInternalData(ad,false,false);
        }
        m = MusicManager.GetSoundAudioClip();
        for (int i = 0; i < m.Length; i++)
        {
            AudioData ad = new AudioData();
            ad.name = m[i].name;
            ad.classify = "音效";
            ad.SetAudioClip(m[i]);
            ad.id = ad.name;
            AddInternalData(ad, false, false);
        }
    }
    public override void LoadExternalData()
    {
        GameData gd = GameData.GetInstance();
        if(gd.gid!=null&&gd.gid.GetAudioFilePath(true)!=null)
        {
            FileLoader fl = FileLoader.Create();
            fl.De_OnAllLoadEnd = OnLoadExternalDataEnd;
            string path = gd.gid.GetAudioFilePath(true);
            LoadExternalData(fl, path);
            // Files directly under the audio folder get no classify, while files in each folder
            // returned here take that folder's name. LoadEndDetection runs only after every file
            // is queued.
            DirectoryInfo[] dis = GameFile.GetAllDirectory(path);
            for (int i = 0; i < dis.Length; i++)
            {
                LoadExternalData(fl, dis[i].FullName, dis[i].Name);
            }
            fl.LoadEndDetection();
        }
        else
        {
            base.LoadExternalData();
        }
    }
    void LoadExternalData(FileLoader fl,string path,string classify=null)
    {
        if (path == null || path == string.Empty)
        {
            return;
        }
        FileInfo[] fis = null;
        fis = GameFile.GetAllFile(path, new string[] { "ogg","wav" });
        for (int i = 0; i < fis.Length; i++)
        {
            string n = Path.GetFileNameWithoutExtension(fis[i].Name);
            AudioData ad = new AudioData();
            if(classify!=null)
            {
                ad.classify = classify;
            }
            ad.name = n;
            // External ids carry the EA_ prefix while built-in ids use the bare clip name, so
            // rain.wav gets name rain and id EA_rain. The entry is added even while its clip is
            // still loading.
            ad.id = "EA_"+n;
            AudioClip ac = ResourceDataManager.GetInstance().Get<AudioClip>(fis[i]);
            if(ac)
            {
                ad.SetAudioClip(ac);
            }
            else
            {
                fl.LoadAudio(fis[i], ad.SetAudioClip);
            }  
            AddInternalData(ad, false, true);
        }
    }
    public AudioClip GetAudioClip(string id)
    {
        AudioData ad= GetData<AudioData>(id);
        if (ad != null)
        {
            return ad.GetAudioClip();
        }
        return null;
    }
}
