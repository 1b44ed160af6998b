using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the game year and advances it every GameMoney.seconds_by_year seconds of game time.
/// </summary>
public class GameTimeView : MonoBehaviour
{
    void Start()
    {
        InvokeRepeating("NextYear", GameMoney.seconds_by_year, GameMoney.seconds_by_year);
    }

    void NextYear()
    {
        GameMoney.GetInstance().IncrementYear();
        SetActualYearView();
    }

    public void SetActualYearView()
    {
        GetComponent<Text>().text = GameMoney.GetInstance().GetYear().ToString();
    }
}
