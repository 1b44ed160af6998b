using UnityEngine;

public class AlertButton : MonoBehaviour
{
    public GameObject alarmIcon;
    // Use this for initialization
    void Start()
    {
        // Disabled at start: this component has no per-frame work.
        enabled = false;
        InvokeRepeating("CheckAlertButton", 1.0f, 1.0f);
    }

    /// <summary>
    /// if we can fix something - set true else set false
    /// </summary>
    void CheckAlertButton()//
    {
        // The icon shows when money minus 100 is more than the stored cheapest repair price.
        alarmIcon.SetActive((GameMoney.GetInstance().GetMoney()-100> QuestTrainInfo.GetminMoneyValue()));
    }
}
