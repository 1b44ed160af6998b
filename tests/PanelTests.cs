/*
 * xUnit tests that drive the game's UI panels through the GameTest helpers: each test starts a
 * level or quest, feeds clicks, keys and play time with Do and Run, then asserts on scene objects,
 * static Money state, Time.timeScale and saved files. They cover the bonus buttons and their ad
 * refill, the pause, restart and exit panels, the rate prompt timed from PlayerPrefs, the hangar
 * alert icon, train sound and smoke, the frame-time label and localized texts. Tests that run more
 * than one case reset the host in between, sometimes keeping saves.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using Color = LocomotiveScript.ColorOfTrain;

public class PanelTests : GameTest
{
    /// <summary>
    /// Looks the bonus button up by object name at call time; its text label shows the remaining
    /// count or seconds.
    /// </summary>
    static ButtonBonus Bonus(string name) => GameObject.Find(name).GetComponent<ButtonBonus>();

    [Fact]
    public void Bonuses()
    {
        StartLevel2Map();
        // Level 2 grants ten extra trains and 150 s of double speed.
        Assert.Equal("x10", Bonus("ButtonCallTrain").text.text);
        Assert.Equal(":150", Bonus("ButtonIncreaseSpeed").text.text);
        // One use spends a bonus train: a single locomotive appears and the count drops from 10 to
        // 9.
        Do("click ButtonCallTrain");
        Assert.Single(All<LocomotiveScript>());
        Assert.Equal("x9", Bonus("ButtonCallTrain").text.text);

        // The speed bonus toggles: the first click doubles timeScale, the second sets it back to
        // 1.
        Do("click ButtonIncreaseSpeed");
        Assert.Equal(2, Time.timeScale);
        // After 1.05 s with the bonus on the counter reads 149; three more seconds with it off
        // leave it at 149, so it only counts down while active.
        Run(1.05f);
        Assert.Equal(149, Money.secondsIncreasedSpeed);
        Do("click ButtonIncreaseSpeed");
        Assert.Equal(1, Time.timeScale);
        Run(3);
        Assert.Equal(149, Money.secondsIncreasedSpeed);

        // With none left and no ad ready the button is off.
        for (int i = 0; i < 9; i++) Do("click ButtonCallTrain");
        // Nine more clicks spend the rest: 1 + 9 = 10 trains.
        Assert.Equal(0, Money.countAdditionalTrains);
        Assert.False(GameObject.Find("ButtonCallTrain").GetComponent<Button>().interactable);
        // A click on the disabled button changes nothing.
        Do("click ButtonCallTrain");
        Assert.Equal(0, Money.countAdditionalTrains);

        // When an ad becomes ready the button offers it, and a watched ad gives ten more.
        Advertisement.MakeReadyForTest(ShowResult.Finished);
        // The button is only expected to be enabled again after just over 30 s of play.
        Run(30.1f);
        Assert.True(GameObject.Find("ButtonCallTrain").GetComponent<Button>().interactable);
        Do("click ButtonCallTrain");
        Assert.Equal(10, Money.countAdditionalTrains);
        // The watched ad refills the trains and leaves the time scale at 1.
        Assert.Equal(1, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void PauseSettingsExit()
    {
        StartLevel2Map();
        // Escape toggles the pause panel, setting time to 0 and back to 1.
        Do("key Escape");
        Assert.True(Active("PanelPause"));
        Assert.Equal(0, Time.timeScale);
        Do("key Escape");
        Assert.False(Active("PanelPause"));
        Assert.Equal(1, Time.timeScale);
        // Restart from the pause menu opens its confirmation; Resume then closes the pause but
        // leaves that panel active.
        Do("click ButtonPause", "click ButtonRestart");
        Do("click ButtonResume");
        // The restart panel is on top now: Escape closes it.
        Assert.True(Active("PanelRestartLevel"));
        Do("key Escape");
        Assert.False(Active("PanelRestartLevel"));
        // Rail removal takes Escape before the pause does.
        Do("click ButtonDestroyRails", "key Escape");
        Assert.False(Active("PanelPause"));
        // Leaving removal mode hides the rail catchers again.
        Assert.False(RailAt(5, 6, 315, false).railCatcher.activeSelf);
        // Exit requests quit and has written save_level.dat by then.
        Do("click ButtonPause", "click ButtonExit");
        Assert.True(PlayerLoop.QuitRequested);
        Assert.True(File.Exists(SaveFile("save_level.dat")));
        NoErrors();

        // PauseManager's simpler pause in the quest scene always resumes at normal speed.
        Reset();
        StartQuest(3);
        Do("key Escape");
        Assert.True(Active("PanelPause"));
        Assert.Equal(0, Time.timeScale);
        Do("click ButtonResume");
        Assert.Equal(1, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void RatePrompt()
    {
        // Rate2Time is the play time in seconds before the prompt appears: with 20, it is absent
        // at 19.9 s and shown by 20.2 s with time paused.
        Host.FreshSave(3);
        PlayerPrefs.SetInt("TutorialRailDestroyer", 1);
        PlayerPrefs.SetInt("Rate2Time", 20);
        Host.Start("scene2");
        Run(19.9f);
        Assert.False(Active("PanelRate(Clone)"));
        Run(0.3f);
        Assert.True(Active("PanelRate(Clone)"));
        Assert.Equal(0, Time.timeScale);
        // Rate opens the store page, closes the panel and resumes time.
        Do("click ButtonRate");
        Assert.Equal("market://details?id=com.example.railroad", Application.openedURLs.Last());
        Assert.False(Active("PanelRate(Clone)"));
        Assert.Equal(1, Time.timeScale);

        // Not asked again.
        Reset(keepSaves: true);
        // With saves kept, 30 s pass without a prompt, so the earlier answer is remembered.
        Host.Start("scene2");
        Run(30);
        Assert.False(Active("PanelRate(Clone)"));

        // "Later" resumes the game.
        Reset();
        Host.FreshSave(3);
        PlayerPrefs.SetInt("TutorialRailDestroyer", 1);
        PlayerPrefs.SetInt("Rate2Time", 5);
        Host.Start("scene2");
        // With Rate2Time at 5 the prompt is up by 10.1 s.
        Run(10.1f);
        Do("click ButtonLater");
        Assert.False(Active("PanelRate(Clone)"));
        Assert.Equal(1, Time.timeScale);
        // Later leaves the Rate2 key unset, reading its default 0.
        Assert.Equal(0, PlayerPrefs.GetInt("Rate2", 0));
        NoErrors();
    }

    [Fact]
    public void HangarAlert()
    {
        // The quest stores the cheapest repair when the level starts.
        Host.FreshSave(7);
        Money.SetInitMoney(103);
        GameMoney.SaveFile();
        QuestManager.s_bShowTextDialog = false;
        Host.Start();
        Do("wait 0.1", "click ButtonStart", "wait 3", "click ButtonStartLevel", "wait 1.2");
        Assert.Equal(5, QuestTrainInfo.GetminMoneyValue());
        St.whenNextTrain = float.MaxValue;
        var alarm = GameObject.Find("ButtonAngar").GetComponent<AlertButton>().alarmIcon;
        // Each money change is followed by 1.1 s before the icon is checked: 103 shows no alarm,
        // 106 shows it and 104 hides it again, with a cheapest repair of 5.
        Run(1.1f);
        Assert.False(alarm.activeSelf);
        Money.IncrementMoney(3);
        Run(1.1f);
        Assert.True(alarm.activeSelf);
        Money.IncrementMoney(-2);
        Run(1.1f);
        Assert.False(alarm.activeSelf);
        NoErrors();
    }

    [Fact]
    public void SoundAndSmoke()
    {
        StartLevel2Map();
        // Spawning the train plays the StartTrain clip at once.
        St.AddTaskToSpawnTrain(Color.Yellow, Color.Red);
        Assert.Equal("StartTrain", AudioSource.lastPlayed.name);
        var loco = All<LocomotiveScript>().Single();
        var smoke = loco.transform.Find("Particle System").GetComponent<ParticleSystem>();
        Run(1);
        Assert.True(smoke.rateOverTime > 0);
        // At the switch set against it the train stops and turns back: no smoke.
        RunUntil(() => loco.direction == -1, 30);
        Assert.Equal(0, smoke.rateOverTime);
        NoErrors();
    }

    [Fact]
    public void FPSDisplay()
    {
        StartLevel2Map();
        // After 5 s the label reads 33.3 ms, which is 1000 / 30, matching the 30 fps shown.
        Run(5);
        Assert.Contains(GUI.labels, l => l == "33.3 ms (30 fps)");
    }

    [Fact]
    public void Texts()
    {
        StartQuest(8);
        Money.SetInitMoney(300);
        Do("click ButtonStart", "wait 3");
        var dialog = GameObject.Find("TextDialog").GetComponent<Text>();
        Assert.Equal("Story line 0 of level 8.", dialog.text);
        var rows = All<DetailScript>();
        // The price 10 is shown as $10 000 with a no-break space as the thousands separator.
        Assert.Contains(rows, r => r.textDetail.text == "Boiler - $10\u00A0000");
        // The wheels row shows Free instead of a price.
        Assert.Contains(rows, r => r.textDetail.text == "Wheels" && r.buyButton.GetComponentInChildren<Text>().text == "Free");
        Assert.Contains(rows, r => r.buyButton.GetComponentInChildren<Text>().text == "Buy");
        // Each view takes its text again on UpdateTranslation.
        dialog.text = "";
        // The text was cleared first, so the match proves UpdateLocalization rewrote it.
        GameObject.Find("QuestManager").GetComponent<QuestManager>().UpdateLocalization();
        Assert.Equal("Story line 0 of level 8.", dialog.text);
        var money = GameObject.Find("TextMoney").GetComponent<Text>();
        // Stored money 300 is displayed as $300 000.
        Assert.StartsWith("Money - $300\u00A0000\nAvailable - ", money.text);
        NoErrors();
    }
}
