/*
 * End-to-end checks of the screenshot layouts, bonus rails and score coins, forest mesh combining,
 * money goals, older saves and hangar purchases. Each test starts from the state that GameTest's
 * constructor resets, and a test that needs a second fresh start calls Reset itself. Scenes start
 * through Host.Start and the command strings given to Do, and frames advance through PlayerLoop.
 * Results are read from the game's singletons, from scene components and from save files.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Color = LocomotiveScript.ColorOfTrain;

public class ExtraTests : GameTest
{
    [Fact]
    public void ShowcaseLayouts()
    {
        // Does by hand what StartLevel does, so that the add command can put the layout script on
        // scene2's Canvas before the scene starts.
        Host.FreshSave(3);
        PlayerPrefs.SetInt("TutorialRailDestroyer", 1);
        Do("add scene2 Canvas ScreenShot1Level");
        Host.Start("scene2");
        St.whenNextTrain = float.MaxValue;
        PlayerLoop.Frame();
        Assert.Equal(6, ListOfCities.GetInstance().listCities.Count);
        Assert.Equal(11, ListOfCities.GetInstance().listCities[Color.Red].ceilx);
        Assert.NotNull(RailAt(11, 4, 225, true));
        Assert.NotNull(RailAt(4, 3, 45, false));
        Assert.True(ScreenShot1Level.IsOnstation(11, 8, 1));
        Assert.False(ScreenShot1Level.IsOnstation(11, 8, 0));
        Assert.True(ScreenShot2Level.IsOnstation(9, 2, 1));
        NoErrors();

        // The constructor's Reset ran only once for this test, so the second layout needs its own
        // Reset before its fresh save.
        Reset();
        Host.FreshSave(3);
        PlayerPrefs.SetInt("TutorialRailDestroyer", 1);
        Do("add scene2 Canvas ScreenShot2Level");
        Host.Start("scene2");
        PlayerLoop.Frame();
        Assert.Equal(6, ListOfCities.GetInstance().listCities.Count);
        Assert.NotNull(RailAt(7, 6, 135, true));
        NoErrors();
    }

    [Fact]
    public void BonusRailsAndScoreCoins()
    {
        StartLevel2Map();
        // Both entries are added before the generator's first frame, so the checks after that
        // frame show whether it emptied them.
        ListOfRails.GetInstance().AddRailBonusRail(1, 1, 45);
        ListOfScoreRails.GetInstance().AddScoreRail(1, 1, 45, 5, true, null);
        var go = new GameObject("RailGoodGenerator");
        var gen = go.AddComponent<RailGoodGenerator>();
        gen.prefabRailGood = St.prefabRailQuarter.transform;
        gen.prefabCoinGood = new GameObject("Coin").transform;
        gen.blackSmoke = new GameObject("Smoke").transform;
        PlayerLoop.Frame();
        // Start emptied both tables.
        Assert.True(ListOfRails.GetInstance().AddRailBonusRail(1, 1, 45));
        // The same bonus rail can be added again and the score rail can no longer be removed, so
        // neither entry is still there.
        Assert.True(ListOfScoreRails.GetInstance().RemoveRailForScoreToArray(1, 1, 45, 5, true, out _) == false);

        gen.CreateAndSetScoreArea(3, 4, 135, 7, true);
        var coin = go.transform.GetChild(go.transform.childCount - 1);
        Assert.Empty(UnityEngine.Debug.errors);
        // A second score area on the same slot with another score logs exactly one error.
        gen.CreateAndSetScoreArea(3, 4, 135, 9, true);
        Assert.Single(UnityEngine.Debug.errors);
        // Only the matching score hands the coin back.
        Assert.False(ListOfScoreRails.GetInstance().RemoveRailForScoreToArray(3, 4, 135, 9, true, out _));
        // Only removing with the first score, 7, takes the coin away; the frame that follows lets
        // the removal finish before the check.
        gen.DeleteScoreArea(3, 4, 135, 7, true);
        PlayerLoop.Frame();
        // Compared with == rather than Assert.Null, since a destroyed Unity object equals null
        // only through its overloaded operator.
        Assert.True(coin == null);

        gen.CreateRailAndBreakWithScore(10, 1, 45, Color.Red);
        // Of the generator's children that carry a Rail, the last one is the rail just created.
        var rail = go.transform.Cast<Transform>().Select(t => t.GetComponent<Rail>()).Last(r => r != null);
        Assert.Equal(Color.Red, rail.cl);
        Assert.True(rail.mLockBeg && rail.mLockEnd);
        Assert.False(ListOfRails.GetInstance().AddRailBonusRail(10, 1, 45));
        NoErrors();
    }

    [Fact]
    public void Forest()
    {
        var go = new GameObject("Forest");
        var forest = go.AddComponent<forestCombine>();
        forest.tree = go.AddComponent<MeshFilter>();
        forest.leaves = new GameObject("Leaves").AddComponent<MeshFilter>();
        forest.leaves_yellow = new GameObject("LeavesYellow").AddComponent<MeshFilter>();
        var mesh = new Mesh();
        // Sixty tree positions; the i-th is moved i units along x.
        var positions = Enumerable.Range(0, 60).Select(i => Matrix4x4.Translate(new Vector3(i, 0, 0))).ToArray();
        forest.CombineTrees(mesh, positions);
        Assert.Equal(60, forest.tree.mesh.combined.Length);
        Assert.All(forest.tree.mesh.combined, c => Assert.Equal(0, c.subMeshIndex));
        Assert.Equal(30, forest.leaves.mesh.combined.Length);
        // The first green leaves sit at the origin, where tree 0 stands; in the yellow check
        // below, tree 30's matrix at half scale maps (1,0,0) to 30 + 0.5 = 30.5.
        Assert.Equal(new Vector3(0, 0, 0), forest.leaves.mesh.combined[0].transform.MultiplyPoint(Vector3.zero));
        // The second half of the trees carries the yellow leaves, scaled by half.
        Assert.Equal(new Vector3(30.5f, 0, 0), forest.leaves_yellow.mesh.combined[0].transform.MultiplyPoint(Vector3.right));
        Assert.All(forest.leaves_yellow.mesh.combined, c => Assert.Equal(1, c.subMeshIndex));
    }

    [Fact]
    public void GoalsAreDeltasAndTheLimitIsCheckedFirst()
    {
        StartLevel(3);
        Money.SetGoal(50, 3, -1, 10, 2020);
        Assert.Equal("50", Money.GetMoneyForGoalText());
        Assert.Equal("3", Money.GetGoalCountForGoalText());
        // A purchase of 20 lowers the goal's money from 50 to 30.
        Money.IncrementGoalMoneyOnBuy(-20);
        Assert.Equal("30", Money.GetMoneyForGoalText());
        Money.ResetGoal();
        Assert.False(Money.hasGoal());
        // Without a goal nothing ends the level.
        Money.IncrementMoney(-200);
        Assert.False(Active("PanelGameover"));
        Money.SetInitMoney(100);
        Money.SetGoal(0, -1, -1, 100, 2020);
        // The goal (money >= 100) and the limit (money <= 100) hold at once: game over wins.
        Money.IncrementMoney(0);
        Assert.True(Active("PanelGameover"));
        Assert.False(Active("PanelNextLevel"));
        Money.level = 12;
        Assert.Equal("Default", Money.GetLevelAsString());
    }

    [Fact]
    public void OlderSavesGetTheirLevelMoneyOnLoad()
    {
        Host.FreshSave(4);
        Money.SetInitMoney(250);
        // The private level-start money is zeroed through reflection, so the saved file holds
        // money 250 with a level-start money of 0.
        typeof(GameMoney).GetField("money_in_beg_level", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(Money, 0);
        GameMoney.SaveFile();
        Reset(keepSaves: true);
        Money.SetInitMoney(10);
        Money.RestoreMoneyOnBegLevelAndSaveFile();
        // The restore gives 250, the saved money, not the 10 set just before it, and it gives the
        // saved level 4.
        Assert.Equal(250, Money.GetMoney());
        Assert.Equal(4, Money.level);
    }

    [Fact]
    public void HangarPurchaseAndRollback()
    {
        // Bought before the level: the snapshot and the level's money include it.
        Host.FreshSave(10);
        Money.SetInitMoney(200);
        GameMoney.SaveFile();
        QuestManager.s_bShowTextDialog = false;
        Host.Start();
        Do("wait 0.1", "click ButtonStart", "wait 3");
        Buy("RepairAddLamp");
        // The lamp costs 5 (200 before, 195 after) and is written to quest_save2.dat, the file
        // that the restart copies back.
        Assert.Equal(195, Money.GetMoney());
        Assert.Contains("RepairAddLamp", Repaired(SaveFile("quest_save2.dat")));
        Do("wait 5", "click ButtonStartLevel", "wait 1.2");
        Assert.Equal("scene2", UnityEngine.SceneManagement.SceneManager.currentScene);
        St.whenNextTrain = float.MaxValue;

        // Bought mid-level from the hangar: the goal money drops by the price too.
        Money.IncrementMoney(45);
        string goalBefore = Money.GetMoneyForGoalText();
        Do("click ButtonAngar", "wait 1.2", "wait 2.5");
        Buy("RepairCabin");
        // Money is 195 + 45 = 240 before the cabin and 200 after it, so the cabin costs 40; only
        // quest_save.dat lists it, not the snapshot.
        Assert.Equal(200, Money.GetMoney());
        Assert.Contains("RepairCabin", Repaired(SaveFile("quest_save.dat")));
        Assert.DoesNotContain("RepairCabin", Repaired(SaveFile("quest_save2.dat")));
        Do("wait 5", "click ButtonStartLevel", "wait 1.2");
        Assert.Equal(goalBefore, Money.GetMoneyForGoalText());

        // Restarting the level rolls both back to the snapshot.
        Do("click ButtonPause", "click ButtonRestart", "click ButtonConfirmRestart", "wait 1.2");
        Assert.Equal(195, Money.GetMoney());
        Assert.DoesNotContain("RepairCabin", Repaired(SaveFile("quest_save.dat")));
        NoErrors();
    }

    /// <summary>
    /// Returns the JSON text from the parts_repaired key up to the parts_unrepaired key, so a name
    /// found in it is a repaired part; both keys must be present, with parts_repaired first.
    /// </summary>
    static string Repaired(string file)
    {
        string json = File.ReadAllText(file);
        int start = json.IndexOf("parts_repaired"), end = json.IndexOf("parts_unrepaired");
        return json.Substring(start, end - start);
    }

    /// <summary>
    /// Presses the buy button by invoking its onClick directly, without pointer events; Single
    /// throws unless exactly one DetailScript has that part.
    /// </summary>
    static void Buy(string part) =>
        All<DetailScript>().Single(d => d.trainPart.NameInternal == part).buyButton.onClick.Invoke();
}
