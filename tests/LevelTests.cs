/*
 * Checks each level through the game's own flow: the start-up layout and texts, the year clock and
 * pause, cities and timed trains per level, each kind of goal and the loss at the year limit, the
 * end and restart panels, the hangar trip, and the save that lets a level resume. Each step goes
 * through GameTest helpers. Reset between cases within one test gives each case a fresh program.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Color = LocomotiveScript.ColorOfTrain;

public class LevelTests : GameTest
{
    static int Cities => ListOfCities.GetInstance().listCities.Count;

    [Fact]
    public void LevelStart()
    {
        StartLevel(2);
        Assert.Equal(2, Cities);
        Assert.Equal(8, All<Rail>().Count(r => r.cl == Color.unknown));
        Assert.Equal("Goal: earn $20,000 more.", TextOf("TextGoal"));
        Assert.Equal("1800", TextOf("TextYear"));
        Assert.Equal("Level 2", TextOf("TextLevel"));
        Assert.Equal("$100,000", TextOf("TextMoney"));
        Assert.Equal("Trains: 0", TextOf("TextTrains"));
        // The camera preset for 16:9.
        var cam = UnityEngine.Camera.main;
        // At 1920x1080 the expected size is 62.2 / (1920/1080) ≈ 34.988, checked to three
        // decimals.
        Assert.Equal(62.2f / (1920f / 1080f), cam.orthographicSize, 3);
        Assert.Equal(-38f, cam.transform.position.x, 3);

        // Reset puts the screen back to 1920x1080, so the 4:3 size is set after it and before
        // StartLevel; that start then gives x = 3.8.
        Reset();
        Screen.width = 1024;
        Screen.height = 768;
        StartLevel(3);
        Assert.Equal(3.8f, UnityEngine.Camera.main.transform.position.x, 3);
        Assert.Equal(2, Cities);
        NoErrors();
    }

    [Fact]
    public void YearClock()
    {
        StartLevel(3);
        // After 10.1 s the year is one later. The 20 s that pass while PanelPause is open add
        // nothing, and 10 s after resuming, 20.1 s of play in all, bring 1802.
        Run(10.1f);
        Assert.Equal(1801, Money.GetYear());
        Assert.Equal("1801", TextOf("TextYear"));
        Do("key Escape");
        Assert.True(Active("PanelPause"));
        Run(20);
        Assert.Equal(1801, Money.GetYear());
        Do("click ButtonResume");
        Run(10);
        Assert.Equal(1802, Money.GetYear());
        NoErrors();
    }

    [Fact]
    public void EachLevelFromFiveLaysOutItsCitiesGoalAndTrains()
    {
        // For each level: the city count, the goal text, and the seconds within which at least two
        // trains must exist.
        var levels = new (int level, int cities, string goal, float maxTime)[]
        {
            (5, 3, "Goal: earn $50,000 more.", 70), (6, 4, "Goal: deliver 30 more trains.", 70),
            (7, 4, "Goal: deliver 40 more trains.", 60), (8, 2, "Goal: reach the year 1950.", 60),
            (9, 3, "Goal: deliver 60 more carriages.", 60), (10, 4, "Goal: earn $100,000 more.", 50),
            (11, 2, "Goal: deliver 50 more trains.", 50), (14, 2, "Goal: deliver 50 more trains.", 50),
        };
        foreach (var (level, cities, goal, maxTime) in levels)
        {
            Reset();
            StartLevel(level, timedTrains: true);
            Assert.Equal(cities, Cities);
            Assert.Equal(goal, TextOf("TextGoal"));
            // Only level 6 runs 3.2 s first; then every level's time scale is set to 1 before the
            // run of maxTime + 1 seconds.
            if (level == 6) Run(3.1f + 0.1f);
            Time.timeScale = 1;
            Run(maxTime + 1);
            // Trains in the scene and those counted by startup.iCountBisyTrains both count, so two
            // trains in either state pass.
            Assert.True(All<LocomotiveScript>().Length + startup.iCountBisyTrains >= 2, "level " + level);
            NoErrors();
        }
    }

    [Fact]
    public void GrowingLevelsFoundACityWhenItIsDue()
    {
        StartLevel(8);
        Run(10.1f);
        Assert.Equal(2, Cities);
        // Level 8 still has 2 cities after 10.1 s; from a start year of 1840, 10 more seconds
        // bring a third city.
        Money.SetInitYear(1840);
        Run(10);
        Assert.Equal(3, Cities);
        // Level 7 does not grow.
        Reset();
        StartLevel(7);
        Money.SetInitYear(1900);
        Run(20.1f);
        Assert.Equal(4, Cities);
        NoErrors();
    }

    [Fact]
    public void EachKindOfGoalOpensTheNextLevelPanel()
    {
        StartLevel(5);
        // An increment of 49 leaves PanelNextLevel closed and one more opens it, matching the
        // $50,000 goal, so these increments are in thousands, as the 20 for level 2's $20,000
        // below is.
        Money.IncrementMoney(49);
        Assert.False(Active("PanelNextLevel"));
        Money.IncrementMoney(1);
        Assert.True(Active("PanelNextLevel"));

        Reset();
        StartLevel(7);
        for (int i = 0; i < 40; i++) Money.IncrementCount();
        Assert.True(Active("PanelNextLevel"));

        Reset();
        StartLevel(8);
        Money.SetInitYear(1949);
        Run(10.1f);
        Assert.True(Active("PanelNextLevel"));

        // Level 9 counts the carriages of delivered trains, none for the repair train.
        Reset();
        StartLevel(9);
        ListOfTrains.GetInstance().OnTrainArchieved(Color.Red, new System.Collections.Generic.List<int> { 1, 2 });
        ListOfTrains.GetInstance().OnTrainArchieved(Color.repair, null);
        // Level 9 asks for 60 carriages; the Red train's two carriages count and the repair train
        // with a null list counts none, which leaves 58.
        Assert.Equal("Goal: deliver 58 more carriages.", Refresh());
        ListOfTrains.GetInstance().OnTrainArchieved(Color.Red, Enumerable.Range(0, 58).ToList());
        Assert.True(Active("PanelNextLevel"));

        // Past 2020 the level is lost.
        Reset();
        StartLevel(5);
        Money.SetInitYear(2019);
        Run(10.1f);
        Assert.True(Active("PanelGameover"));
        Assert.False(Active("PanelNextLevel"));
        NoErrors();
    }

    /// <summary>
    /// Makes the goal view rewrite its text at once and returns what TextGoal then shows.
    /// </summary>
    static string Refresh()
    {
        GameObject.Find("TextGoal").GetComponent<GameGoalView>().UpdateGoalText();
        return TextOf("TextGoal");
    }

    [Fact]
    public void LevelEnd()
    {
        StartLevel2Map();
        // Reaching level 2's goal already raises the level to 3 and sets the time scale to 0 while
        // the panel is open.
        Money.IncrementMoney(20);
        Assert.True(Active("PanelNextLevel"));
        Assert.Equal("Level 2 is done.", TextOf("TextNextLevel"));
        Assert.Equal(3, Money.level);
        Assert.Equal(0, Time.timeScale);
        Do("click ButtonNextLevel", "wait 1.2");
        Assert.Equal("SceneQuest", SceneManager.currentScene);

        // Money at the limit: game over; its restart gives back the level's first money.
        Reset();
        StartLevel(3);
        // Losing 100 from the starting $100,000 reaches the limit; the restart gives back money
        // 100 on level 3.
        Money.IncrementMoney(-100);
        Assert.True(Active("PanelGameover"));
        Do("click ButtonRestartGameover", "wait 1.2");
        Assert.Equal("scene2", SceneManager.currentScene);
        Assert.Equal(100, Money.GetMoney());
        Assert.Equal(3, Money.level);

        // Restart level rolls back the money and the hangar.
        Reset();
        StartLevel(3);
        // Two marker files stand for the snapshot and the current hangar save; after the restart,
        // quest_save.dat holds the snapshot's text, so the restart copied it back.
        File.WriteAllText(SaveFile("quest_save2.dat"), "{\"before\":1}");
        File.WriteAllText(SaveFile("quest_save.dat"), "{\"after\":1}");
        Money.IncrementMoney(7);
        Do("click ButtonPause", "click ButtonRestart", "click ButtonConfirmRestart", "wait 1.2");
        Assert.Equal(100, Money.GetMoney());
        Assert.Equal("{\"before\":1}", File.ReadAllText(SaveFile("quest_save.dat")));
        Assert.Equal("scene2", SceneManager.currentScene);
        NoErrors();
    }

    [Fact]
    public void HangarButtonMidLevel()
    {
        StartLevel(6);
        St.GetComponent<TutorialAngar>().CancelInvoke();
        SendTrain(Color.Red, Color.Yellow, 1);
        Run(2);
        Do("click ButtonAngar", "wait 1.2");
        Assert.Equal("SceneQuest", SceneManager.currentScene);
        Assert.True(File.Exists(SaveFile("save_level.dat")));
        // The quest comes back without its dialog; the start-level button resumes the level.
        Do("wait 2.5");
        Assert.True(Active("ButtonStartLevel"));
        Do("click ButtonStartLevel", "wait 1.2");
        Assert.Equal("scene2", SceneManager.currentScene);
        Assert.True(St.bHasSave);
        // Back in scene2, the saved level is rebuilt: four cities and the one train.
        Assert.Equal(4, Cities);
        Assert.Single(All<LocomotiveScript>());
        NoErrors();
    }

    [Fact]
    public void SaveAndResume()
    {
        StartLevel2Map();
        OpenShortRoute();
        St.AppendRail(6, 3, 225, true);
        SendTrain(Color.Yellow, Color.Red, 1);
        SendTrain(Color.Red, Color.Yellow, 1);
        // One train is sent each way between the two cities; at most 40 s of frames run until a
        // crash exists, and RunUntil fails otherwise.
        RunUntil(() => All<CrashInfo>().Length > 0, 40);
        var train = SendTrain(Color.Red, Color.Yellow, 2);
        St.AddTaskToSpawnTrain(Color.Red, Color.Yellow);
        Run(1);
        St.whenNextTrain = Time.time + 30;
        var trainPos = train.transform.position;
        int money = Money.GetMoney();
        Do("pause");
        Assert.True(File.Exists(SaveFile("save_level.dat")));

        // The load reads save_level.dat and deletes it, and it keeps the money, the rails, the
        // switch state, the crash and the running train.
        Reset(keepSaves: true);
        Host.Start("scene2");
        PlayerLoop.Frame();
        Assert.True(St.bHasSave);
        Assert.False(File.Exists(SaveFile("save_level.dat")));
        Assert.Equal(money, Money.GetMoney());
        Assert.NotNull(RailAt(6, 3, 225, true));
        // The rail at (5,6) still ends at the rail at (7,6), as OpenShortRoute set it before the
        // save.
        Assert.Same(RailAt(7, 6, 315, true), (Rail)RailAt(5, 6, 315, false).end);
        Assert.Single(All<CrashInfo>());
        Assert.True(All<CrashInfo>()[0].blocked_rails.All(r => r.m_iCountBlockedTrains > 0));
        var restored = All<LocomotiveScript>().Single(l => !l.bCrash);
        Assert.Equal(2, restored.listCarriages.Count);
        Assert.True(Vector3.Distance(trainPos, restored.transform.position) < 1);
        Assert.Equal(1, startup.listOfBisyTrains[(int)Color.Red]);
        Assert.Equal(30f, St.whenNextTrain - Time.time, 1);

        // Only once: a start after that builds the level afresh.
        Reset(keepSaves: true);
        Host.Start("scene2");
        PlayerLoop.Frame();
        Assert.False(St.bHasSave);
        NoErrors();
    }

    [Fact]
    public void QuittingSavesTheRunningLevel()
    {
        StartLevel2Map();
        Do("quit");
        Assert.True(File.Exists(SaveFile("save_level.dat")));
        Assert.InRange(PlayerPrefs.GetInt("Rate2Time", 0), 7199, 7200);

        // The next start's first frame runs before the click: the title leads to the saved level.
        Reset(keepSaves: true);
        Host.Start();
        Do("click ButtonStart", "wait 3");
        Assert.Equal("scene2", UnityEngine.SceneManagement.SceneManager.currentScene);
        Assert.True(St.bHasSave);
        NoErrors();
    }
}
