/*
 * Holds a list of help entries. The panel starts hidden, its scroll viewport stretched to full
 * size, and appears when Add creates an entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_HelpInfoPanel : MonoBehaviour
{
    public GridLayoutGroup grid;
    private void Start()
    {
        GetComponentInChildren<ScrollRect>().viewport.anchorMin = Vector2.zero;
        GetComponentInChildren<ScrollRect>().viewport.anchorMax = Vector2.one;
        gameObject.SetActive(false);
    }

    public void Add(string label, string content)
    {
        Debug.Log(2222222222222222222L);
        UI_HelpInfoFrame.Create(grid.transform, label, content);
        gameObject.SetActive(true);
    }
}
