/*
 * Shows the position of a tracked transform and the editor depth, with buttons that raise, lower
 * or reset GameEditor.Depth. Its grid button and the G key step GridData.GridSize through four
 * sizes, while another button switches between showing the background and showing the grid. Label
 * texts read in Awake serve as fixed prefixes that Update rebuilds every frame, and the grid label
 * follows GridData.E_OnSetGridSize while the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 编辑属性面板
/// </summary>
public class UI_EditorAttributePanel : MonoBehaviour
{
    /// <summary>
    /// BG shows the game background and hides the editor grid; Grid does the reverse.
    /// </summary>
    public enum SceneMode
    {
        BG,
        Grid
    }
    public Transform posTransform;
    public Text posText;
    public Text depthText;
    /// <summary>
    /// Prefixes taken from the labels as authored; Update appends the live values to them.
    /// </summary>
    private string posInitText;
    private string depthInitText;

    public Button depthAButton;
    public Button depthSButton;
    public Button depthRButton;

    public Button gridButton;
    public Button sceneModeButton;
    SceneMode sceneMode;
    /// <summary>
    /// Each size is half of the one before it; the button steps down and wraps around.
    /// </summary>
    Vector2[] gridSizeArray = { new Vector2(0.64f, 0.64f), new Vector2(0.32f, 0.32f), new Vector2(0.16f, 0.16f), new Vector2(0.08f, 0.08f) };

    void Awake()
    {
        posInitText = posText.text;
        depthInitText = depthText.text;

        gridButton.onClick.AddListener(OnClickGridButton);
        sceneModeButton.onClick.AddListener(OnClickSceneModeButton);


        depthAButton.onClick.AddListener(AddDepth);
        depthSButton.onClick.AddListener(SubtractDepth);
        depthRButton.onClick.AddListener(ReDepth);
        // Sets the first label by hand, because the size-change event only fires on later changes.
        UpdateGridButtonText(GridData.GridSize);
    }

    void Start()
    {
        // Forces BG mode at startup so the sceneMode field and the scene agree from the first
        // frame.
        SetSceneMode(SceneMode.BG);
    }

    void AddDepth()
    {
        ++GameEditor.Depth;
    }
    void SubtractDepth()
    {
        --GameEditor.Depth;
    }
    void ReDepth()
    {
        GameEditor.Depth = 0;
    }

    void OnClickGridButton()
    {
        for (int i = 0; i < gridSizeArray.Length; i++)
        {
            // When the current size matches no entry, nothing changes.
            if (GridData.GridSize == gridSizeArray[i])
            {
                if (i >= gridSizeArray.Length - 1)
                {
                    // 0.08 wraps back to 0.64.
                    GridData.GridSize = gridSizeArray[0];
                }
                else
                    GridData.GridSize = gridSizeArray[i + 1];
                // Without this break, the next pass would match the size just set and advance
                // again, ending at the wrong size.
                break;
            }
        }
    }

    void OnClickSceneModeButton()
    {
        if (sceneMode == SceneMode.BG)
        {
            SetSceneMode(SceneMode.Grid);
        }
        else
        {
            SetSceneMode(SceneMode.BG);
        }

    }

    public void SetSceneMode(SceneMode sm)
    {
        if (sm == SceneMode.BG)
        {
            GameBackground.GetInstance().SetActive(true);
            UI_GameEditor.GetInstance().ec.grid.gameObject.SetActive(false);
            sceneModeButton.GetComponentInChildren<Text>().text = "使用背景";
        }
        else if (sm == SceneMode.Grid)
        {
            GameBackground.GetInstance().SetActive(false);
            UI_GameEditor.GetInstance().ec.grid.gameObject.SetActive(true);
            sceneModeButton.GetComponentInChildren<Text>().text = "使用网格";
        }

        // Assigned last; a value other than BG or Grid changes nothing but the field.
        sceneMode = sm;
    }

    void UpdateGridButtonText(Vector2 gridSize)
    {
        // Only the x component is shown, e.g. "网格：0.32".
        gridButton.GetComponentInChildren<Text>().text = "网格：" + gridSize.x;
    }

    void OnEnable()
    {
        // Paired with OnDisable so a disabled panel gets no size updates.
        GridData.E_OnSetGridSize += UpdateGridButtonText;
    }
    void OnDisable()
    {
        GridData.E_OnSetGridSize -= UpdateGridButtonText;
    }


    void Update()
    {
        if (posTransform)
        {
            // Data.NullVector3 means no position, so only the prefix is shown.
            if (posTransform.position == Data.NullVector3)
            {
                posText.text = posInitText;
            }
            else
            {
                // Two decimals, e.g. a position of (1.234, -5) shows as the prefix followed by
                // "1.23 , -5.00".
                posText.text = posInitText + posTransform.position.x.ToString("f2") + " , " + posTransform.position.y.ToString("f2");
            }

        }

        depthText.text = depthInitText + GameEditor.Depth;

        // The G shortcut only works while UIManager counts no open UI.
        if (UIManager.GetUICount() <= 0)
        {
            if (XInput.IsPressKey(KeyCode.G, 0))
            {
                OnClickGridButton();
            }
        }

    }
}
