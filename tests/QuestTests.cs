/*
 * xUnit tests of the quest scene: the title panel and the migration of an older save, the story
 * dialog advanced by clicks on PanelDialog, the scripted steps of every level's dialog, buying
 * hangar parts, the hangar camera and returning to a level. Each test prepares a save with
 * Host.FreshSave and Money, starts the host, then drives it with Do and checks dialog text, money,
 * active objects and saved files. SetStaticMoneyNull clears GameMoney's private static instance so
 * the next start loads money from the file just written.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class QuestTests : GameTest
{
    [Fact]
    public void TitleAndStart()
    {
        // A save of an older version (level_known 10) at level 10 is moved back to level 9.
        Host.FreshSave(10);
        // level_known 10 at level 10 marks the older save; an empty JSON save_level.dat is written
        // so its deletion can be checked.
        Money.level_known = 10;
        GameMoney.SaveFile();
        File.WriteAllText(SaveFile("save_level.dat"), "{}");
        // Dropping the cached instance makes the start read the edited save.
        SetStaticMoneyNull();
        Host.Start();
        // One frame is enough for the migration: level 10 becomes 9, level_known is raised to 12
        // and the level save is deleted.
        PlayerLoop.Frame();
        Assert.True(Active("StartPanel"));
        Assert.Equal(9, Money.level);
        Assert.Equal(12, Money.level_known);
        Assert.False(File.Exists(SaveFile("save_level.dat")));

        Do("click ButtonStart", "wait 3");
        Assert.False(Active("StartPanel"));
        Assert.Equal("Story line 0 of level 9.", TextOf("TextDialog"));
        NoErrors();
    }

    /// <summary>
    /// Sets the non-public static field named instance through reflection; the null target is what
    /// a static field takes, and the null value discards the cached GameMoney.
    /// </summary>
    static void SetStaticMoneyNull() =>
        typeof(GameMoney).GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);

    [Fact]
    public void StoryDialog()
    {
        StartQuest(1);
        Do("click ButtonStart", "wait 3");
        Assert.Equal("Story line 0 of level 1.", TextOf("TextDialog"));
        // The first click starts the father's LeftToRight animation without moving to the next
        // line.
        Do("click PanelDialog");
        var father = GameObject.Find("DialogPersonsLayer").transform.GetChild(0).GetComponent<Animator>();
        Assert.Equal("LeftToRight", father.lastTrigger);
        // The picture's zoom holds the dialog.
        Do("click PanelDialog");
        Assert.Equal("Story line 1 of level 1.", TextOf("TextDialog"));
        Do("wait 2.5", "click PanelDialog");
        Assert.Equal("Story line 2 of level 1.", TextOf("TextDialog"));
        Assert.Equal("FromDefaultToSpeak", father.lastTrigger);
        Do("click PanelDialog", "click PanelDialog", "click PanelDialog");
        Assert.False(Active("ButtonStartLevel"));
        // No phrase Dialog1.6: the dialog ends and the start-level button fades to scene2.
        Do("click PanelDialog");
        Assert.Equal("", TextOf("TextDialog"));
        Do("click ButtonStartLevel", "wait 3");
        Assert.Equal("scene2", SceneManager.currentScene);
        NoErrors();
    }

    [Fact]
    public void EveryLevelsDialogShowsALineForEachScriptedStep()
    {
        int[] lastStep = { 0, 5, 1, 5, 3, 5, 8, 3, 5, 4, 4, 3, 2 };
        for (int level = 1; level <= 12; level++)
        {
            Reset();
            Host.FreshSave(level);
            Money.SetInitMoney(300);
            GameMoney.SaveFile();
            // The 0.1 s wait lets the freshly started host show the start panel before it is
            // clicked.
            Do("wait 0.1", "click ButtonStart", "wait 3");
            var seen = new System.Collections.Generic.HashSet<string> { TextOf("TextDialog") };
            // At most 30 taps, stopping as soon as the start-level button appears.
            for (int taps = 0; taps < 30 && !Active("ButtonStartLevel"); taps++)
            {
                string before = TextOf("TextDialog");
                Do("click PanelDialog", "wait 0.2");
                // An unchanged line means the tap was absorbed, so the loop waits 9 s before
                // tapping on.
                if (TextOf("TextDialog") == before && !Active("ButtonStartLevel"))
                {
                    // Held by an animation, or at level 7 until the boiler is repaired.
                    if (Active("BuyDetailButton")) Do("click BuyDetailButton");
                    Do("wait 9");
                }
                // The empty text left after the dialog ends is not recorded.
                if (TextOf("TextDialog") != "") seen.Add(TextOf("TextDialog"));
            }
            Assert.True(Active("ButtonStartLevel"), "level " + level);
            // Levels from 12 on use the Default script.
            string name = level >= 12 ? "Default" : level.ToString();
            for (int step = 0; step <= lastStep[level]; step++)
                Assert.Contains($"Story line {step} of level {name}.", seen);
            // Level 6's quest takes 40 for clearing the hangar; level 7's boiler costs 10.
            Assert.Equal(level == 6 ? 260 : level == 7 ? 290 : 300, Money.GetMoney());
            NoErrors();
        }
    }

    [Fact]
    public void Hangar()
    {
        Host.FreshSave(7);
        Money.SetInitMoney(200);
        GameMoney.SaveFile();
        Do("wait 0.1", "click ButtonStart", "wait 3");
        // Parts up to level 7 are listed: the free wheels, the lamp and the boiler.
        Assert.Equal(3, All<DetailScript>().Length);
        Assert.Equal("Story line 0 of level 7.", TextOf("TextDialog"));
        Do("click PanelDialog", "click PanelDialog");
        Assert.True(Active("BuyDetailButton"));
        Do("click PanelDialog");
        Assert.Equal("Story line 2 of level 7.", TextOf("TextDialog"));

        // Buying the boiler takes its price of 10 from 200, records RepairBoiler in quest_save.dat
        // and plays QuestBuy.
        Do("click BuyDetailButton");
        Assert.Equal(190, Money.GetMoney());
        Assert.Contains("RepairBoiler", File.ReadAllText(SaveFile("quest_save.dat")));
        Assert.Equal("QuestBuy", AudioSource.lastPlayed.name);
        // The repair animation is on 2 s after buying, and 3 s later the buy button is gone.
        Do("wait 2");
        Assert.True(GameObject.Find("Angar/Train1/RepairBoiler").GetComponent<Animator>().enabled);
        Do("wait 3");
        Assert.False(Active("BuyDetailButton"));
        Do("click PanelDialog");
        Assert.Equal("Story line 3 of level 7.", TextOf("TextDialog"));

        // The camera orbits with the mouse and zooms with the wheel.
        var cam = GameObject.Find("Main Camera").transform;
        var before = cam.rotation.eulerAngles;
        // Holding button 0 for 0.2 s with Mouse X at 1 turns the camera's yaw by more than a
        // degree.
        Input.SetAxis("Mouse X", 1);
        Input.SetAxis("Mouse ScrollWheel", 1);
        Input.SetMouseButton(0, true);
        Do("wait 0.2");
        Input.SetMouseButton(0, false);
        Input.SetAxis("Mouse X", 0);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Assert.NotEqual(before.y, cam.rotation.eulerAngles.y, 1);
        // Something between the hangar and the camera brings the camera in front of it, and it
        // stays there.
        var target = GameObject.Find("Angar").transform.position;
        var wall = new GameObject("Wall", typeof(SphereCollider));
        wall.transform.position = cam.position;
        // The sphere is centred on the camera with a radius 4 less than its distance to the
        // hangar, so its surface lies 4 units from the target on that line; the camera should
        // settle between 3.9 and 4.1.
        wall.GetComponent<SphereCollider>().radius = Vector3.Distance(target, cam.position) - 4;
        Input.SetMouseButton(0, true);
        Do("wait 0.3");
        Input.SetMouseButton(0, false);
        Assert.InRange(Vector3.Distance(target, cam.position), 3.9f, 4.1f);
        Object.Destroy(wall);

        // Back in the hangar the repaired part shows repaired.
        SceneManager.LoadScene("SceneQuest");
        Do("wait 0.1");
        Assert.True(Active("Angar/Train1/RepairBoiler/good"));
        Assert.Equal(2, All<DetailScript>().Count(d => d.buyButton.gameObject.activeSelf));
        NoErrors();
    }

    [Fact]
    public void Level7HangarFromTheLevelRepairsAPart()
    {
        StartLevel(7);
        Money.IncrementMoney(100);
        SetStatic(typeof(QuestManager), "s_bStartScreeenShown", true);
        Do("click ButtonAngar", "wait 1.2", "wait 2.5");
        // The buy button is invoked directly; money ends at 190, the boiler's 10 below the 200 it
        // held after the added 100.
        All<DetailScript>().Single(d => d.trainPart.NameInternal == "RepairBoiler").buyButton.onClick.Invoke();
        Do("wait 5");
        Assert.Equal(190, Money.GetMoney());
        NoErrors();
        Do("click ButtonStartLevel", "wait 1.2");
        // Going back to the level leaves a level save in place.
        Assert.True(St.bHasSave);
    }
}
