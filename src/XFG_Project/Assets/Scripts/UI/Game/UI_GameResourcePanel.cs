/*
 * Keeps one resource frame under this object for each game resource data, in step with
 * GameResourceManager. On enable it subscribes to the manager's add, delete and revise events,
 * then builds frames for the data already present; on disable it unsubscribes. frameDic, keyed by
 * the data object, is the record of which frames exist: adds skip data already in it, deletes
 * destroy and forget the frame, and revises change only frames already made.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏资源面板：每个显示的游戏资源一个资源框(金币、钻石、星星、死亡、存档、时间……)
/// </summary>
public class UI_GameResourcePanel : MonoBehaviour
{
    private Dictionary<GameResourceData, UI_GameResourceFrame> frameDic = new Dictionary<GameResourceData, UI_GameResourceFrame>();

    void OnEnable()
    {
        GameResourceManager.GetInstance().E_AddGameResourceData += OnAdd;
        GameResourceManager.GetInstance().E_DeleteGameResource += OnDelete;
        GameResourceManager.GetInstance().E_ReviseGameResource += OnRevise;
        // Frames and frameDic survive a disable, so this loop runs again on every enable. OnAdd's
        // ContainsKey check stops it from making a second frame for data that already has one.
        GameResourceData[] all = GameResourceManager.GetAllResourceData();
        for (int i = 0; i < all.Length; i++)
        {
            OnAdd(all[i]);
        }
    }

    void OnDisable()
    {
        GameResourceManager.GetInstance().E_AddGameResourceData -= OnAdd;
        GameResourceManager.GetInstance().E_DeleteGameResource -= OnDelete;
        GameResourceManager.GetInstance().E_ReviseGameResource -= OnRevise;
    }

    void OnAdd(GameResourceData grd)
    {
        if (frameDic.ContainsKey(grd))
        {
            return;
        }
        UI_GameResourceFrame frame = UI_GameResourceFrame.Create(grd, transform);
        frame.name = grd.name;
        // A resource with isShow false still gets a frame, left inactive. OnRevise can then show
        // it later without creating it.
        frame.gameObject.SetActive(grd.isShow);
        frameDic.Add(grd, frame);
    }

    void OnDelete(GameResourceData grd)
    {
        UI_GameResourceFrame frame;
        if (frameDic.TryGetValue(grd, out frame))
        {
            frameDic.Remove(grd);
            Destroy(frame.gameObject);
        }
    }

    void OnRevise(GameResourceData grd)
    {
        UI_GameResourceFrame frame;
        if (frameDic.TryGetValue(grd, out frame))
        {
            frame.gameObject.SetActive(grd.isShow);
            frame.SetValue();
        }
    }
}
