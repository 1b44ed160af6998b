/*
 * Shows either money or the train count, with isMoney picking which one. Start shows the current
 * value at once; afterwards the shown value steps one unit per frame toward the GameMoney value.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;

public class GameMoneyView : LeanLocalizedBehaviour
{
    public bool isMoney;
    public int CurValue = 0;

    Text text;

    /// <summary>
    /// Only the train-count mode has translated text, and text stays null until Start has run.
    /// </summary>
    public override void UpdateTranslation(LeanTranslation translation)
    {
        if (text != null && !isMoney)
        {
            text.text = LeanLocalization.GetTranslationText("Trains") + CurValue;
        }
    }

    // Use this for initialization
    void Start () {
        text = gameObject.GetComponent<Text>();
        if (isMoney)
        {
            CurValue = GameMoney.GetInstance().GetMoney();
            // Money is shown in thousands; 1234 becomes $1,234,000 and 0 becomes $0,000.
            text.text = "$" + GameMoney.GetInstance().GetMoney().ToString("#,0") + ",000";
        }
        else
        {
            CurValue = GameMoney.GetInstance().GetCount();
            text.text = LeanLocalization.GetTranslationText("Trains") + GameMoney.GetInstance().GetCount();
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (isMoney)
        {
            // The shown value moves by one per frame, so catching up from 100 to 160 takes 60
            // frames; the text is rewritten every frame either way.
            if (CurValue < GameMoney.GetInstance().GetMoney())
            {
                CurValue++;
                text.text = "$" + CurValue.ToString("#,0") + ",000";
            }
            else if (CurValue > GameMoney.GetInstance().GetMoney())
            {
                CurValue--;
                text.text = "$" + CurValue.ToString("#,0") + ",000";
            }
            else text.text = "$" + CurValue.ToString("#,0") + ",000";
        }
        else
        {
            // Count mode steps the same way, prefixed with the translated "Trains" label.
            if (CurValue < GameMoney.GetInstance().GetCount())
            {
                CurValue++;
                text.text = LeanLocalization.GetTranslationText("Trains") + CurValue;
            }
            else if (CurValue > GameMoney.GetInstance().GetCount())
            {
                CurValue--;
                text.text = LeanLocalization.GetTranslationText("Trains") + CurValue;
            }
            else text.text = LeanLocalization.GetTranslationText("Trains") + CurValue;
        }
    }
}
