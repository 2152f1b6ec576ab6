// The Unity player's part: the "GameEditor_" scene's builder (its root objects, components and wiring).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void GameEditor_()
    {
        Transform canvas = Common();
        new GameObject("GameEditor", typeof(GameEditor));
        canvas.gameObject.SetActive(true);
    }
}
