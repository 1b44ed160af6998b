using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Color = LocomotiveScript.ColorOfTrain;

public class TrainTests : GameTest
{
    [Fact]
    public void TrainSpawning()
    {
        StartLevel2Map();
        for (int i = 0; i < 6; i++)
            St.AddTaskToSpawnTrain(Color.Red, Color.Yellow);
        // The city holds a train already: the next ones wait, shown on its station.
        Assert.Equal(5, startup.listOfBisyTrains[(int)Color.Red]);
        var station = ListOfCities.GetInstance().listCities[Color.Red].station;
        Assert.Equal("x5", station.textCount.text);
        Run(9.9f);
        int waiting = station.iCountBisy;
        Assert.True(waiting > 0);
        Run(0.2f);
        // Every 10 s the player is fined one for each waiting train.
        Assert.Equal(100 - waiting, Money.GetMoney());
        // Once the first train has left the city, the queued one leaves.
        RunUntil(() => startup.iCountBisyTrains == 0, 60);
        Assert.Equal(0, station.iCountBisy);
        NoErrors();
    }

    [Fact]
    public void TimedTrainsComeFromRandomCities()
    {
        StartLevel(3, timedTrains: true);
        Run(100);
        Assert.True(All<LocomotiveScript>().Length + startup.iCountBisyTrains >= 2);
        NoErrors();
    }

    [Fact]
    public void TrainRunning()
    {
        StartLevel2Map();
        OpenShortRoute();
        var loco = SendTrain(Color.Yellow, Color.Red, 2);
        RunUntil(() => loco.fCurSpeed > 0 && loco.GetCurRail().cl == LocomotiveScript.ColorOfTrain.unknown, 10);
        // It follows the switches to the red city and is paid 4 plus its carriages.
        RunUntil(() => loco == null, 60);
        Assert.Equal(106, Money.GetMoney());
        Assert.Equal(1, Money.GetCount());
        Assert.Equal("FinishTrain", AudioSource.lastPlayed.name);
        NoErrors();
    }

    [Fact]
    public void ATrainAtACityOfAnotherColourTurnsBack()
    {
        StartLevel2Map();
        OpenShortRoute();
        var loco = SendTrain(Color.Yellow, Color.Yellow, 1);
        RunUntil(() => loco.GetCurRail().cl == Color.Red, 40);
        RunUntil(() => loco.direction == -1, 20);
        Assert.Equal(0, Money.GetCount());
        Assert.True(loco != null);
        NoErrors();
    }

    [Fact]
    public void Crash()
    {
        StartLevel2Map();
        OpenShortRoute();
        var a = SendTrain(Color.Yellow, Color.Red, 1);
        var b = SendTrain(Color.Red, Color.Yellow, 1);
        RunUntil(() => All<CrashInfo>().Length > 0, 40);
        Assert.True(a.bCrash && b.bCrash);
        Assert.Equal(100 - 2 - 2, Money.GetMoney());
        Assert.Single(All<Explosion>());
        Assert.Equal("Crash", AudioSource.lastPlayed.name);
        var site = All<CrashInfo>()[0];
        Assert.All(site.blocked_rails, r => Assert.True(r.m_iCountBlockedTrains > 0));
        NoErrors();
    }

    [Fact]
    public void TrainsLeavingTwoCitiesCloseTogetherDoNotCrashOnTheHiddenRails()
    {
        StartLevel2Map();
        SendTrain(Color.Yellow, Color.Red, 1);
        Run(10 / 30f);
        SendTrain(Color.Red, Color.Yellow, 2);
        Run(2);
        Assert.Empty(All<CrashInfo>());
        NoErrors();
    }
}

public class RepairTests : GameTest
{
    [Fact]
    public void Repair()
    {
        StartLevel2Map();
        OpenShortRoute();
        SendTrain(Color.Yellow, Color.Red, 1);
        SendTrain(Color.Red, Color.Yellow, 1);
        RunUntil(() => All<CrashInfo>().Length > 0, 40);
        var site = All<CrashInfo>()[0];
        var held = site.blocked_rails.ToList();
        Run(3);
        int money = Money.GetMoney();
        Do("click ButtonRepair");
        Assert.True(Active("PanelRepair"));
        // Level 2 has two cities: the buttons of the others are off.
        Assert.False(GameObject.Find("Button3").GetComponent<UnityEngine.UI.Button>().interactable);
        Do("click Button1");
        Assert.False(Active("PanelRepair"));
        var repair = All<LocomotiveScript>().Single(l => l.m_curColor == Color.repair);
        // While the repair train is in the red city, its button is off.
        Do("click ButtonRepair", "wait 0.1");
        Assert.False(GameObject.Find("Button1").GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.True(GameObject.Find("Button2").GetComponent<UnityEngine.UI.Button>().interactable);
        Do("click ButtonCloseRepair");
        RunUntil(() => site == null, 40);
        Assert.Equal(money - 1, Money.GetMoney());
        // It leaves through a city, and the rails are free again.
        RunUntil(() => repair == null, 60);
        Assert.All(held, r => Assert.Equal(0, r.m_iCountBlockedTrains));
        NoErrors();
    }
}
