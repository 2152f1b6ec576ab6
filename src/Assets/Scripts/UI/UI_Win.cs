/*
 * Shows the end-of-level result window as a single reused instance. Showing it freezes game time,
 * and hiding it restores game time. On first creation it fills in elapsed time, gold, deaths and
 * one star frame per entry in the level's star array. Completed stars get a looping pulse. The
 * return button sends the player to the level editor, the game world or the main menu, depending
 * on how the level was loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Win : MonoBehaviour
{

    private static UI_Win instance;
    public static UI_Win Create()
    {
        // A destroyed Unity object compares as false here, so a window whose GameObject was
        // destroyed is rebuilt from the prefab.
        if (!instance)
        {
            instance = OBJ.CreateUI("UI/UI_Win").GetComponent<UI_Win>();
        }
        else
        {
            // Reactivating triggers OnEnable again, but Start does not rerun, so the texts and
            // star frames keep the values from the first showing.
            instance.gameObject.SetActive(true);
        }
        return instance;
    }

    public Transform starGrid;
    public Text goldText;
    public Text timeText;
    public Text deathText;

    private void OnEnable()
    {
        // Pauses everything driven by scaled time while the window is up; OnDisable sets the scale
        // back to 1.
        Time.timeScale = 0;
        XTween xt = XTween.CreateUIScale(gameObject, 0.5f);
    }

    private void OnDisable()
    {
        Time.timeScale = 1;
    }

    void Start()
    {

        timeText.text = Game.GetInstance().gameTime.GetTime().ToString("f2");
        goldText.text = GameResourceManager.GetResourceData("Gold").value.ToString();
        deathText.text = GameResourceManager.GetResourceData("Death").value.ToString();

        if (GameData.GetInstance().egid.sdArray != null)
        {
            for (int i = 0; i < GameData.GetInstance().egid.sdArray.Length; ++i)
            {
               UI_StarInfoFrame sf = UI_StarInfoFrame.Create(GameData.GetInstance().egid.sdArray[i], starGrid);
                sf.SetCompletionStatus(sf.sd.CheckingCondition());

                if (sf.completionStatus)
                {
                    XTween x = XTween.Create(sf.gameObject);
                    // Time.timeScale is 0 while this window is active, so the pulse must run on
                    // unscaled time or it would never advance.
                    x.isUnscaled = true;
                    x.isLoop = true;
                    // A looping scale curve over 0.75 that starts and ends at 1 and peaks at 1.2.
                    x.AddAnimationCurve("Scale", 0.75f,
                        new XTween.TV(0, 1),
                        new XTween.TV(0.6f, 1.2f),
                        new XTween.TV(1, 1));
                }
            }
        }
    }

    public void OnClickReturnButton()
    {
        if (Game.gli.loadMode == GameLoadInfo.GameLoadMode.Test)
        {
            GameEditor.useLevelId = LevelManager.CurrentLevel.ld.id;
            GameEditor.usePos = Camera.main.transform.position;
            Scene.LoadScene("GameEditor_");
        }
        else
        {
            // Goes back to the world only when world data exists and is not the data of the level
            // just played; otherwise it falls back to the main menu.
            if (GameWorld.gameWorldData != null && GameWorld.gameWorldData != GameData.GetInstance())
            {
                GameWorld.ToGameWorld();
            }
            else
            {
                Scene.LoadScene("MainMenu");
            }
        }
    }

}
