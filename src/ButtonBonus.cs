/*
 * Drives a bonus button. SetEnabled toggles whether it can be clicked and shows the top panel only
 * while it is disabled. SetText updates the label, and ClickToAddBonus shows or hides a hint
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonBonus : MonoBehaviour
{
    public Text text;
    public GameObject textForAddBonus;
    public GameObject topPanel;

    Button thisAsButton;

    // Use this for initialization
    void Start()
    {
        thisAsButton = GetComponent<Button>();
        enabled = false;
    }

    public void SetEnabled(bool bState)
    {
        textForAddBonus.SetActive(false);
        topPanel.SetActive(!bState);
        // SetEnabled may be called before Start has cached the Button, so it looks the Button up
        // here if needed.
        if (null == thisAsButton)
        {
            thisAsButton = GetComponent<Button>();
        }
        thisAsButton.interactable = bState;
    }

    public void SetText(string szText)
    {
        text.text = szText;
        if (szText.Length > 0)
        {
            textForAddBonus.SetActive(false);
        }
    }

    public void ClickToAddBonus(bool bAddButton)
    {
        textForAddBonus.SetActive(bAddButton);
    }
}
