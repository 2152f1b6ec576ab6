// The Unity player's part: the "Game" scene's builder (its root objects, components and wiring).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Game_()
    {
        Transform canvas = Common();
        new GameObject("Game", typeof(Game));
        canvas.gameObject.SetActive(true);
    }
}
