using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using StandIn;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean game: no objects, no saves, no singletons, a fixed random seed.
/// LevelSerializer and QuestTrainInfo read the save folder once, so it is set before they load.
/// </summary>
public abstract class GameTest
{
    static readonly string saveDir = Path.Combine(Path.GetTempPath(), "railway-tests-" + Environment.ProcessId);

    [ModuleInitializer]
    internal static void SetSaveFolder() => Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveDir);

    protected static void SetStatic(Type t, string field, object value) =>
        t.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);

    protected GameTest() => Reset();

    /// <summary>A new start of the program; the saves stay when asked.</summary>
    protected static void Reset(bool keepSaves = false)
    {
        PlayerLoop.Reset();
        Host.Reset();
        Directory.CreateDirectory(saveDir);
        if (!keepSaves)
        {
            foreach (var f in Directory.GetFiles(saveDir)) File.Delete(f);
            PlayerPrefs.DeleteAll();
        }
        ListOfRails.Clear();
        ListOfCities.Clear();
        ListOfTrains.Clear();
        ListOfScoreRails.Clear();
        startup.ClearBisyTrains();
        SetStatic(typeof(GameMoney), "instance", null);
        SetStatic(typeof(QuestManager), "s_bStartScreeenShown", false);
        QuestManager.s_bShowTextDialog = true;
        GamePause.timeForRate = 0;
        QuestTrainInfo.questTrainsInfo = null;
        Input.SetMouseButton(0, false);
        Input.SetKey(KeyCode.Escape, false);
        Screen.width = 1920;
        Screen.height = 1080;
        UnityEngine.Random.InitState(1);
        Advertisement.ResetForTest();
        AnalyticsEvent.events.Clear();
        Application.openedURLs.Clear();
        AudioSource.lastPlayed = null;
        UnityEngine.Debug.errors.Clear();
        Scenes.Register();
    }

    protected static string SaveFile(string name) => Path.Combine(saveDir, name);
    protected static GameMoney Money => GameMoney.GetInstance();
    protected static startup St => GameObject.Find("Canvas").GetComponent<startup>();
    protected static MainCameraScript MainCamera => GameObject.Find("Main Camera").GetComponent<MainCameraScript>();
    protected static void Run(float seconds) => PlayerLoop.Run(seconds);
    protected static void Do(params string[] commands) { foreach (var c in commands) Host.Execute(c); }
    protected static bool Active(string name) => GameObject.Find(name) != null;
    protected static string TextOf(string name) => GameObject.Find(name).GetComponent<Text>().text;
    protected static Rail RailAt(int x, int z, int rotation, bool quarter) => ListOfRails.GetInstance().GetRail(x, z, rotation, quarter);
    protected static T[] All<T>() => PlayerLoop.SceneObjects().Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();

    /// <summary>The quest scene at a level, from a fresh save, as the program starts.</summary>
    protected static void StartQuest(int level)
    {
        Host.FreshSave(level);
        Host.Start();
        PlayerLoop.Frame();
    }

    /// <summary>scene2 at a level from a fresh save, with the rail-removal hint done and, unless
    /// asked, no timed trains (the test sends its own).</summary>
    protected static void StartLevel(int level, bool timedTrains = false)
    {
        Host.FreshSave(level);
        PlayerPrefs.SetInt("TutorialRailDestroyer", 1);
        PlayerPrefs.SetInt("Rate2", 1);
        Host.Start("scene2");
        if (!timedTrains) St.whenNextTrain = float.MaxValue;
        PlayerLoop.Frame();
    }

    /// <summary>Level 2's fixed map without its bonus tutorial: Yellow city (7,8) and Red city
    /// (3,8), joined by two routes.</summary>
    protected static void StartLevel2Map()
    {
        StartLevel(2);
        St.GetComponent<Level2>().CancelInvoke("ClickNext");
    }

    /// <summary>On level 2's map, sets the switch at (5,6) so that the short route joins the two
    /// cities, as a player's click on it does.</summary>
    protected static void OpenShortRoute() =>
        RailAt(7, 6, 315, true).colliderEndSwitch.GetComponent<ISwitch>().ClickSwitch();

    protected static void RunUntil(System.Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds * 30 && !done(); i++) PlayerLoop.Frame();
        Assert.True(done());
    }

    protected static LocomotiveScript SendTrain(LocomotiveScript.ColorOfTrain city, LocomotiveScript.ColorOfTrain color, int carriages = 1)
    {
        Assert.True(St.AppendTrain(city, color, carriages, 0));
        return All<LocomotiveScript>().Last();
    }

    /// <summary>No script threw.</summary>
    protected static void NoErrors() => Assert.Empty(PlayerLoop.Errors);
}
