/*
 * Shows the current level's goal text in two Text components and resizes the goal panel to fit.
 * The text is rebuilt every two seconds, starting after two seconds, and on every language change
 * except the first.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;

public class GameGoalView : LeanLocalizedBehaviour
{
    public RectTransform parent;
    public Text additionalGoal;
    private bool bFirst = true;

    // Use this for initialization
    void Start () {
        InvokeRepeating("UpdateGoalText", 2, 2);
    }

    public void UpdateGoalText()
    {
        string txt = LeanLocalization.GetTranslationText("GoalLevel");

        // Falls back to GoalDefault when the level has no goal string of its own.
        txt += LeanLocalization.GetTranslationText("Goal" + GameMoney.GetInstance().level) == null ? LeanLocalization.GetTranslationText("GoalDefault") :
            LeanLocalization.GetTranslationText("Goal" + GameMoney.GetInstance().level);
        // Each placeholder is filled only when its goal is set: {c}, {m} and {p} get the amount
        // still missing, and {y} gets the target year.
        if (GameMoney.GetInstance().HasGoalCount())
        {
            txt = txt.Replace("{c}", GameMoney.GetInstance().GetGoalCountForGoalText());
        }
        if (GameMoney.GetInstance().HasGoalMoney())
        {
            txt = txt.Replace("{m}", GameMoney.GetInstance().GetMoneyForGoalText());
        }
        if (GameMoney.GetInstance().GetGoalYear() > -1)
        {
            txt = txt.Replace("{y}", GameMoney.GetInstance().GetGoalYear().ToString());
        }
        if (GameMoney.GetInstance().HasGoalParam1())
        {
            txt = txt.Replace("{p}", GameMoney.GetInstance().GetParam1ForGoalText());
        }
        gameObject.GetComponent<Text>().text = txt;
        additionalGoal.text = txt;
        // Width is estimated at 20 pixels per character. Texts over 30 characters get a fixed
        // 600×80 box and a new position; a 25-character text gets 520×40.
        if (20 * (txt.Length) > 600)
        {
            parent.sizeDelta = new Vector2(600, 80);
            parent.anchoredPosition = new Vector2(-160, -1);
        }
        else
        {
            parent.sizeDelta = new Vector2(20 * (txt.Length) + 20, 40);
        }
    }

    public override void UpdateTranslation(LeanTranslation translation)
    {
        // The first translation callback is ignored.
        if(bFirst)
        {
            bFirst = false;
            return;
        }
        if (additionalGoal != null)
        {
            UpdateGoalText();
        }
    }
}
