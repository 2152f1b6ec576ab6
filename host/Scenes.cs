// The scenes of the Unity player: each builder creates the root objects and components that scene holds and wires
// the fields and button events that the scene file would (engine scenes are not written as files).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    public static void Register()
    {
        SceneManager.RegisterBuilder(global::Scene.MAINMENU, MainMenu);
        SceneManager.RegisterBuilder(global::Scene.GAMEEDITOR, GameEditor_);
        SceneManager.RegisterBuilder(global::Scene.GAME, Game_);
    }

    // A UI object under parent with a RectTransform and the given component.
    static T Add<T>(Transform parent, string name) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static Text Label(Transform parent, string name, string text)
    {
        Text t = Add<Text>(parent, name);
        t.text = text;
        return t;
    }

    static Button Btn(Transform parent, string name, string label, UnityAction onClick = null)
    {
        Add<Image>(parent, name).sprite = Resources.Load<Sprite>("UI/Button");
        Button b = parent.Find(name).gameObject.AddComponent<Button>();
        Label(b.transform, "Text", label);
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    // What every scene holds: the event system and the main camera; the canvas is built inactive and shown last.
    static Transform Common()
    {
        new GameObject("EventSystem", typeof(EventSystem));
        GameObject cam = new GameObject("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        Canvas canvas = Add<Canvas>(null, "Canvas");
        canvas.gameObject.SetActive(false);
        return canvas.transform;
    }
}
