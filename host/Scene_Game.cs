// The Unity player's part: the "Game" scene's builder (its root objects, components and wiring).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Game_()
    {
        Transform canvas = Common();
        Camera cam = Camera.main;
        cam.transform.position = new Vector3(0f, 0f, -10f);
        cam.gameObject.AddComponent<GameCamera>();

        GameObject g = new GameObject("Game", typeof(Game));
        g.GetComponent<Game>().gameTime = g.AddComponent<GameTime>();

        UI_Game ui = Add<UI_Game>(canvas, "UI_Game");
        Transform u = ui.transform;
        Add<UI_GameResourcePanel>(u, "Resources");
        ui.gameTimeText = Label(u, "GameTimeText", "");
        ui.deathNumberText = Label(u, "DeathNumberText", "");
        ui.iwGOImage = Add<Image>(u, "IWGameOver");
        ui.iwGOImage.enabled = false;
        ui.hpPanel = Add<UI_HP>(u, "HP");
        ui.hpPanel.panel = Add<Image>(ui.hpPanel.transform, "Panel").gameObject;
        ui.hpPanel.hpSlider = Add<Slider>(ui.hpPanel.panel.transform, "HPSlider");
        ui.hpPanel.hpText = Label(ui.hpPanel.panel.transform, "HPText", "");
        ui.hpPanel.panel.SetActive(false);
        ui.vkm = Add<UI_VirtualKeyManager>(u, "VirtualKeys");
        ui.vkm.gameObject.SetActive(false);
        // the phone's virtual keys: a key template (copied once per control key) and the move rocker, both inactive
        ui.vkm.vkPrefab = Add<UI_VirtualKey>(ui.vkm.transform, "VirtualKey");
        ui.vkm.vkPrefab.gameObject.AddComponent<Image>();
        Label(ui.vkm.vkPrefab.transform, "Text", "");
        ui.vkm.vkPrefab.gameObject.SetActive(false);
        ui.vkm.vr = Add<UI_VirtualRocker>(ui.vkm.transform, "VirtualRocker");
        ui.vkm.vr.border = Add<RectTransform>(ui.vkm.vr.transform, "Border");
        ui.vkm.vr.border.anchoredPosition = new Vector2(60, 0);
        ui.vkm.vr.vr = Add<Image>(ui.vkm.vr.transform, "VR").rectTransform;
        ui.vkm.vr.gameObject.SetActive(false);

        // 聊天: Enter opens the input line, Enter again sends it
        UI_InfoInputBox ib = Add<UI_InfoInputBox>(canvas, "InfoInputBox");
        ib.inputField = Add<InputField>(ib.transform, "InputField");
        ib.inputField.gameObject.SetActive(false);
        OBJ.CreateUI("UI/Game/UI_InfoPanel", canvas);// the info panel: from the scene's start it hears the LAN's lines

        canvas.gameObject.SetActive(true);
    }
}
