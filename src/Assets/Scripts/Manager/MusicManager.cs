/*
 * Plays background music and sound effects from a single persistent manager that GetInstance
 * builds from the Tool/MusicManager prefab. Each sound plays on its own child GameObject with an
 * AudioSource made by CreateAudioSource. Background music and one-shot effects each reuse one
 * dedicated source, while sources from CreateSound are tracked in soundList. Update destroys
 * tracked sources that are no longer playing, which includes ones paused by StopPlaying. Delete
 * and ClearAll tear sources down explicitly and also forget the last created source.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 音乐管理器：背景音乐与音效
/// </summary>
public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// 内置音乐
    /// </summary>
    public List<AudioClip> musicAudioClipList = new List<AudioClip>();
    /// <summary>
    /// 内置音效
    /// </summary>
    public List<AudioClip> audioClipList = new List<AudioClip>();

    private AudioSource bgMusic;//正在播放的背景音乐
    private AudioSource oneShot;//一次性音效
    private List<AudioSource> soundList = new List<AudioSource>();//创建的音效
    private AudioSource lastCreatedAudioSource;

    private static MusicManager instance;

    public static MusicManager GetInstance()
    {
        if (!instance)
        {
            instance = OBJ.Create("Tool/MusicManager").GetComponent<MusicManager>();
            // Kept across scene loads, so sources parented to it keep playing through scene
            // changes.
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    void Update()
    {
        //删除播放完毕的音效
        for (int i = soundList.Count - 1; i >= 0; i--)
        {
            // Iterates backwards so RemoveAt does not skip entries. Null entries are sources
            // already destroyed elsewhere.
            if (soundList[i] == null)
            {
                soundList.RemoveAt(i);
            }
            else if (!soundList[i].isPlaying)
            {
                Destroy(soundList[i].gameObject);
                soundList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// 通过名字获取内置的音乐或音效
    /// </summary>
    public static AudioClip Get(string name)
    {
        MusicManager mm = GetInstance();
        // Effects are searched before music, so a name present in both lists returns the effect.
        for (int i = 0; i < mm.audioClipList.Count; i++)
        {
            if (mm.audioClipList[i] != null && mm.audioClipList[i].name == name)
            {
                return mm.audioClipList[i];
            }
        }
        for (int i = 0; i < mm.musicAudioClipList.Count; i++)
        {
            if (mm.musicAudioClipList[i] != null && mm.musicAudioClipList[i].name == name)
            {
                return mm.musicAudioClipList[i];
            }
        }
        return null;
    }

    public static AudioClip[] GetMusicAudioClip()
    {
        return GetInstance().musicAudioClipList.ToArray();
    }

    public static AudioClip[] GetSoundAudioClip()
    {
        return GetInstance().audioClipList.ToArray();
    }

    /// <summary>
    /// 播放背景音乐，正在播放同一首时不重新开始
    /// </summary>
    public static void AddBGMusic(AudioClip ac, bool isLoop)
    {
        if (ac == null)
        {
            return;
        }
        MusicManager mm = GetInstance();
        if (mm.bgMusic == null)
        {
            mm.bgMusic = CreateAudioSource("BGMusic");
        }
        // If the same clip is already playing it is left as is, even when isLoop differs.
        if (mm.bgMusic.clip == ac && mm.bgMusic.isPlaying)
        {
            return;
        }
        mm.bgMusic.Stop();
        mm.bgMusic.clip = ac;
        mm.bgMusic.loop = isLoop;
        mm.bgMusic.Play();
    }

    /// <summary>
    /// 当前的背景音乐
    /// </summary>
    public static AudioSource GetCurrentBGMusic()
    {
        return GetInstance().bgMusic;
    }

    /// <summary>
    /// 创建一个音效
    /// </summary>
    /// <param name="ac">音效</param>
    /// <param name="isOnly">同一音效只播放一个，正在播放时重新开始</param>
    public static AudioSource CreateSound(AudioClip ac, bool isOnly = true)
    {
        if (ac == null)
        {
            return null;
        }
        MusicManager mm = GetInstance();
        AudioSource source = null;
        if (isOnly)
        {
            // With isOnly, the first tracked source holding this clip is reused, and Play restarts
            // it from the start instead of adding another source.
            for (int i = 0; i < mm.soundList.Count; i++)
            {
                if (mm.soundList[i] != null && mm.soundList[i].clip == ac)
                {
                    source = mm.soundList[i];
                    break;
                }
            }
        }
        if (source == null)
        {
            source = CreateAudioSource(ac.name);
            source.clip = ac;
            mm.soundList.Add(source);
        }
        source.Play();
        mm.lastCreatedAudioSource = source;
        return source;
    }

    /// <summary>
    /// 播放一次音效
    /// </summary>
    public static void PlaySound(AudioClip ac)
    {
        if (ac == null)
        {
            return;
        }
        MusicManager mm = GetInstance();
        if (mm.oneShot == null)
        {
            mm.oneShot = CreateAudioSource("OneShot");
        }
        // PlayOneShot lets overlapping effects share this one source. It is not in soundList, so
        // Update never destroys it and ClearAll leaves it alone.
        mm.oneShot.PlayOneShot(ac);
    }

    /// <summary>
    /// 最后创建的音效
    /// </summary>
    public static AudioSource LastCreatedAudioSource()
    {
        return GetInstance().lastCreatedAudioSource;
    }

    /// <summary>
    /// 停止播放
    /// </summary>
    public static void StopPlaying(AudioSource audioSource)
    {
        if (audioSource != null)
        {
            // Pause keeps the position so StartPlaying can resume. A source tracked in soundList
            // is destroyed by the next Update once it stops reporting isPlaying.
            audioSource.Pause();
        }
    }

    /// <summary>
    /// 继续播放
    /// </summary>
    public static void StartPlaying(AudioSource audioSource)
    {
        if (audioSource != null)
        {
            // UnPause resumes a paused source, and if the source is still not playing afterwards,
            // Play starts it from the beginning.
            audioSource.UnPause();
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
        }
    }

    /// <summary>
    /// 删除音效或背景音乐
    /// </summary>
    /// <param name="audioSource">声音</param>
    /// <param name="isBGMusic">是背景音乐</param>
    public static void Delete(AudioSource audioSource, bool isBGMusic)
    {
        if (audioSource == null)
        {
            return;
        }
        MusicManager mm = GetInstance();
        // bgMusic is cleared only when isBGMusic is true and the source is the current background
        // music.
        if (isBGMusic && mm.bgMusic == audioSource)
        {
            mm.bgMusic = null;
        }
        mm.soundList.Remove(audioSource);
        if (mm.lastCreatedAudioSource == audioSource)
        {
            mm.lastCreatedAudioSource = null;
        }
        Destroy(audioSource.gameObject);
    }

    /// <summary>
    /// 停止并删除所有声音
    /// </summary>
    public static void ClearAll()
    {
        MusicManager mm = GetInstance();
        // Background music is stopped but kept for reuse, while tracked sounds are destroyed.
        if (mm.bgMusic != null)
        {
            mm.bgMusic.Stop();
        }
        for (int i = 0; i < mm.soundList.Count; i++)
        {
            if (mm.soundList[i] != null)
            {
                Destroy(mm.soundList[i].gameObject);
            }
        }
        mm.soundList.Clear();
        mm.lastCreatedAudioSource = null;
    }

    private static AudioSource CreateAudioSource(string name)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(GetInstance().transform);
        AudioSource source = obj.AddComponent<AudioSource>();
        // With playOnAwake off, a source only plays when the manager calls Play or PlayOneShot.
        source.playOnAwake = false;
        return source;
    }
}
