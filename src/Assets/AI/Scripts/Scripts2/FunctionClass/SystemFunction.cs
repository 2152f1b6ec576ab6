/*
 * Static actions that create the players' units, show or hide the "IW game over" screen with its
 * music, and open a web page. OpenIWGameOver and CloseIWGameOver are meant to be used as a pair
 * and share iw_GameOverAS. Open shows the image, stops the current background music, plays the
 * game-over sound and keeps its audio source. Close restarts that music, hides the image and
 * deletes the kept source.
 */
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using System;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Newtonsoft.Json;


[FunctionClassInfo(Name = "系统函数", Index = 100)]
public class SystemFunction : FunctionRoot_Action
{
    /// <summary>
    /// Holds the game-over sound's source between OpenIWGameOver and CloseIWGameOver; it is null
    /// when no such sound is held.
    /// </summary>
    static AudioSource iw_GameOverAS;
    [FunctionInfo(Name = "为所有玩家创建角色", Explain = "这是一个系统函数，请不要多次调用！")]
    public static void CreatePlayerUnit()
    {
        Game.GetInstance().CreatePlayerUnit();
    }
    public static void OpenIWGameOver()
    {
        UI_Game ui = UI_Game.GetInstance();
        if (ui != null)
            ui.SetIWGameOverImageEnable(true);
        MusicManager.StopPlaying(MusicManager.GetCurrentBGMusic());
        MusicManager.CreateSound(MusicManager.Get("IW_GameOver"), false);
        // The source is read straight after CreateSound, so Close deletes exactly this sound; a
        // second Open before Close replaces the stored reference.
        iw_GameOverAS = MusicManager.LastCreatedAudioSource();
    }
    public static void CloseIWGameOver()
    {
        MusicManager.StartPlaying(MusicManager.GetCurrentBGMusic());
        UI_Game ui = UI_Game.GetInstance();
        if (ui != null)
            ui.SetIWGameOverImageEnable(false);
        if (iw_GameOverAS != null)
        {
            MusicManager.Delete(iw_GameOverAS, false);
            iw_GameOverAS = null;
        }
    }
    [FunctionInfo(Name = "打开网站", Text = "打开·网站", Explain = "请不要干坏事哦！")]
    public static void OpenUrl(string url = "https://www.xxxxxx.com/")
    {
        Application.OpenURL(url);
    }

}
