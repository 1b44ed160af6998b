/*
 * Holds the player's progress as a lazily loaded singleton: money, train count, year, level,
 * parameter1, and the current level's goals and failure limits. A goal value of −1 means that goal
 * is unused. Each Increment method changes one value and then calls CheckGoal, which ends the
 * level as failed or won through MainCameraScript. The whole instance is written with
 * BinaryFormatter to save.dat in the persistent data path. LoadFile supplies defaults when no file
 * exists and patches a few values after reading one.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class GameMoney
{
    static GameMoney instance;

    [SerializeField]
    int count = 0;
    public int parameter1 = 0, count_restart_level = 0;

    [SerializeField]
    int over_money = 0;
    public int secondsIncreasedSpeed = 0, countAdditionalTrains = 0;

    [SerializeField]
    int money_in_beg_level = 0;

    [SerializeField]
    int money = 100, year = 1800;

    public int level = 1;

    /// <summary>
    /// Copied from level_known_static when an instance is built or reset by InitDefault.
    /// </summary>
    public int level_known = level_known_static;

    [SerializeField]
    private int goal_money = -1, goal_count = -1, goal_year = -1, goal_parameter1 = -1;
    [SerializeField]
    int over_year = 2020;

    /// <summary>
    /// The first call loads save.dat or builds defaults; later calls return that same instance.
    /// </summary>
    public static GameMoney GetInstance()
    {
        if (instance == null)
        {
            LoadFile();
        }
        return instance;
    }

    public void SetInitYear(int new_year)
    {
        year = new_year;
    }

    public void SetInitMoney(int new_money)
    {
        money = new_money;
    }

    public void SetGoal(int delta_goal_money, int delta_goal_count, int abs_goal_year, int abs_over_money, int abs_over_year)
    {
        // Money and count goals arrive as increases over the current values and are stored as
        // absolute targets, so money 250 and delta 100 give goal_money 350. Year and failure
        // limits are taken as given, and the parameter1 goal is cleared.
        goal_money = (delta_goal_money > -1)?(money+delta_goal_money):-1;
        goal_count = (delta_goal_count > -1) ? (count + delta_goal_count) : -1;
        goal_year = abs_goal_year;
        over_money = abs_over_money;
        over_year = abs_over_year;
        goal_parameter1 = -1;
        SaveFile();
    }

    public void SetGoal2(int delta_goal_money, int delta_goal_count, int abs_goal_year, int delta_goal_parameter1, int abs_over_money, int abs_over_year)
    {
        goal_money = (delta_goal_money > -1) ? (money + delta_goal_money) : -1;
        goal_count = (delta_goal_count > -1) ? (count + delta_goal_count) : -1;
        goal_year = abs_goal_year;
        // Unlike SetGoal, parameter1 also gets a relative target.
        goal_parameter1 = (delta_goal_parameter1 > -1) ? (parameter1 + delta_goal_parameter1) : -1;
        over_money = abs_over_money;
        over_year = abs_over_year;
        SaveFile();
    }

    public void InitParameter1(int in_parameter1)
    {
        parameter1 = in_parameter1;
    }

    public void IncrementParameter1(int val)
    {
        parameter1+=val;
        CheckGoal();
    }

    public void IncrementMoney(int val)
    {
        money+=val;
        CheckGoal();
    }

    public void IncrementGoalMoneyOnBuy(int val)
    {
        // Only changes an existing money target, and CheckGoal is not run afterwards.
        if (goal_money > -1)
        {
            goal_money += val;
        }
    }

    public void IncrementCount()
    {
        count++;
        CheckGoal();
    }

    public void IncrementYear()
    {
        year++;
        CheckGoal();
    }

    public int GetMoney()
    {
        return money;
    }

    public int GetCount()
    {
        return count;
    }

    public int GetYear()
    {
        return year;
    }

    public bool HasGoalMoney()
    {
        return goal_money > -1;
    }

    public bool HasGoalParam1()
    {
        return goal_parameter1 > -1;
    }

    public bool HasGoalCount()
    {
        return goal_count > -1;
    }

    public string GetGoalCountForGoalText()
    {
        // Returns the amount still missing as target minus current value; the next two methods do
        // the same.
        return (goal_count - count).ToString();
    }

    public string GetMoneyForGoalText()
    {
        return (goal_money - money).ToString();
    }

    public string GetParam1ForGoalText()
    {
        return (goal_parameter1 - parameter1).ToString();
    }

    public int GetGoalYear()
    {
        return goal_year;
    }

    public void ResetGoal()
    {
        goal_money = -1;
        goal_count = -1;
        goal_year = -1;
        goal_parameter1 = -1;
        SaveFile();
    }

    public bool hasGoal()
    {
        return goal_money != -1 || goal_count != -1 || goal_year != -1 || goal_parameter1 != -1;
    }

    void CheckGoal()
    {
        if (!hasGoal())
        {
            return;
        }
        // Failure is checked first. Money at or below over_money (unless over_money is −1), or the
        // year reaching over_year, loses the level even if the goals are met on the same step.
        if ((over_money != -1 && money <= over_money) || year >= over_year)
        {
            int curLevel = level;
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("type", year>=over_year?"year":"money");
            UnityEngine.Analytics.AnalyticsEvent.LevelFail(
                    curLevel, parameters);
            GameObject.Find("Main Camera").GetComponent<MainCameraScript>().ToGameOver();
        }
        else if((goal_money == -1 || money >= goal_money) 
            && ((goal_count == -1) || (count >= goal_count))
            && (goal_year == -1 || year >= goal_year)
            && (goal_parameter1 == -1 || parameter1 >= goal_parameter1))
        {
            // Winning needs every set goal reached, and unset goals pass. With goal_money 350 and
            // goal_year 1850, money 360 in year 1849 does not win yet.
            GameObject.Find("Main Camera").GetComponent<MainCameraScript>().ToNextLevel(true);
        }
    }

    public void SendAnalitycLevelComplete()
    {
        int curLevel = level;
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Reports the money gained since the level began, then resets the retry counter.
        parameters.Add("money", money - money_in_beg_level);
        parameters.Add("year", year);
        parameters.Add("cnt_try", count_restart_level);
        UnityEngine.Analytics.AnalyticsEvent.LevelComplete(
                    curLevel, parameters);
        count_restart_level = 0;
    }

    public void InitDefault()
    {
        money = 100;
        count = 0;
        year = 1800;
        level = 1;
        parameter1 = 0;
        goal_money = -1;
        goal_count = -1;
        goal_year = -1;
        goal_parameter1 = -1;
        over_money = 0;
        over_year = 2020;
        secondsIncreasedSpeed = 0;
        countAdditionalTrains = 0;
        count_restart_level = 0;
        level_known = level_known_static;
    }

    public static void SaveFile()
    {
        string destination = Path.Combine(Application.persistentDataPath, "save.dat");
        FileStream file;

        // File.Create overwrites any earlier save.
        file = File.Create(destination);

        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(file, instance);
        file.Close();
    }

    static void LoadFile()
    {
        string destination = Path.Combine(Application.persistentDataPath, "save.dat");
        FileStream file;

        // Without a save file the defaults from InitDefault are used, and nothing is written yet.
        if (File.Exists(destination)) file = File.OpenRead(destination);
        else
        {
            instance = new GameMoney();
            instance.InitDefault();
            return;
        }

        BinaryFormatter bf = new BinaryFormatter();

        try
        {
            instance = (GameMoney)bf.Deserialize(file);
        }
        finally
        {
            // The file is closed even when deserialising throws; the exception still propagates to
            // the caller.
            file.Close();
        }

        //case for old versions of game without money_in_beg_level variable
        if (instance.money_in_beg_level == 0)
        {
            //if saved with reset (100 money go this case)
            instance.money_in_beg_level = Mathf.Max(100, instance.money);
        }

        // money_in_beg_level never drops below 100, so a saved 40 becomes 100.
        if (instance.money_in_beg_level < 100)
        {
            instance.money_in_beg_level = 100;
        }

        //case for bad operation with save file from debug to release
        if (instance.parameter1 == 0 && instance.goal_parameter1 == 0)
        {
            instance.goal_parameter1 = -1;
        }
    }

    public string GetLevelAsString()
    {
        // Levels at or past level_known_static, which is 12 as initialized, are reported as
        // "Default".
        return level >= level_known_static ? "Default" : level.ToString();
    }

    public void SaveMoneyOnBegLevelAndSaveFile()
    {
        // Provides the snapshot used by RestoreMoneyOnBegLevelAndSaveFile and by the money gain in
        // SendAnalitycLevelComplete.
        money_in_beg_level = money;
        SaveFile();
    }

    public void RestoreMoneyOnBegLevelAndSaveFile()
    {
        // Restarting a level returns money to the snapshot and counts the retry before saving.
        // QuestTrainInfo.RestoreFromDestination2 runs after the save.
        money = money_in_beg_level;
        count_restart_level++;
        SaveFile();
        QuestTrainInfo.RestoreFromDestination2();
    }

    public static int level_known_static = 12;
    public static int seconds_by_year = 10;
    public static int years_between_cities = 40;
}
