/*
 * When the app is paused, lowers the Rate2Time value in PlayerPrefs by the seconds played and
 * saves progress.
 */
using UnityEngine;

public class GamePause : MonoBehaviour {
    public static int timeForRate = 0;
    public startup st;

    // Use this for initialization
    void Start()
    {
        enabled = false;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // Subtracts the seconds since the last pause and then remembers the current time: 7200
            // − 300 + 0 = 6900, then timeForRate = 300.
            PlayerPrefs.SetInt("Rate2Time", PlayerPrefs.GetInt("Rate2Time", 7200) - (int)Time.time + timeForRate);
            timeForRate = (int)Time.time;
            if (GameMoney.GetInstance().hasGoal())
            {
                // The level is serialized only while a goal is active.
                LevelSerializer.Serialize(st);
            }
            GameMoney.SaveFile();
        }
    }
}
