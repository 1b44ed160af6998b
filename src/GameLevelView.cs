/*
 * Shows the localized level label and current level number, refreshed at start and on every
 * language change.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;

public class GameLevelView : LeanLocalizedBehaviour
{
    // Use this for initialization
    void Start () {
        UpdateText();
    }

    public override void UpdateTranslation(LeanTranslation translation)
    {
        UpdateText();
    }

    void UpdateText()
    {
        gameObject.GetComponent<Text>().text = LeanLocalization.GetTranslationText("Level") + " " + GameMoney.GetInstance().level;
    }
}
