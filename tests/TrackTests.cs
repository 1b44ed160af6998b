/*
 * xUnit tests of track editing and rail behaviour on the level 2 map: dragging quarter pieces into
 * rail projects, placement checks, switches and signals, a train meeting a red signal, rail
 * removal and its tutorial, and where signals stand. Notes records the drag callbacks so a test
 * can assert their order, and ScreenOf and Tap turn world points into screen taps. Rails are
 * looked up by cell, rotation and quarter flag through RailAt. Each test ends by checking
 * NoErrors.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Color = LocomotiveScript.ColorOfTrain;

public class TrackTests : GameTest
{
    /// <summary>
    /// Records each drag callback as a string; on start-build it also notes whether RailAt already
    /// finds the rail at that cell.
    /// </summary>
    class Notes : IRailDragNotification
    {
        public readonly List<string> events = new List<string>();
        public void OnRailFinishDragProject(int x, int z, int r, bool q, ref RailProject p) => events.Add($"drop {x},{z}");
        public void OnRailStartBuild(int x, int z, int r, bool q) => events.Add($"start {x},{z} {RailAt(x, z, r, q) != null}");
        public void OnRailFinishBuild(int x, int z, int r, bool q) => events.Add($"finish {x},{z}");
    }

    /// <summary>
    /// Projects a world position through the main camera into screen pixels, so a tap can hit a
    /// scene object.
    /// </summary>
    static Vector2 ScreenOf(Vector3 world) => UnityEngine.Camera.main.WorldToScreenPoint(world);
    static void Tap(Vector2 p) => Host.Tap(p);

    [Fact]
    public void TrackBuilding()
    {
        StartLevel2Map();
        var notes = new Notes();
        // The listener is set before the drag, so all three callbacks are recorded.
        ListOfRails.GetInstance().SetDragNotification(notes);
        Do("drag ButtonQuarter225 6 3");
        var project = All<RailProject>().Single();
        // The drop leaves a project at cell (6,3), rotation 225, quarter piece, but no rail yet.
        Assert.Equal((6, 3, 225, true), (project.mceilx, project.mceilz, project.m_rotation, project.b_isQuarter));
        Assert.Null(RailAt(6, 3, 225, true));
        // About a second later the project becomes a real rail, linked both ways: its beg is the
        // piece at (6,5,315), and that piece's end2 is the new rail.
        Do("wait 1.1");
        Assert.Empty(All<RailProject>());
        var rail = RailAt(6, 3, 225, true);
        var neighbour = RailAt(6, 5, 315, false);
        Assert.Same(neighbour, (Rail)rail.beg);
        Assert.Same(rail, (Rail)neighbour.end2);
        // The rail is already findable when the start callback runs, which is why it reads True.
        Assert.Equal(new[] { "drop 6,3", "start 6,3 True", "finish 6,3" }, notes.events);

        // A taken cell, or a drop over a side panel, leaves nothing.
        Do("drag ButtonQuarter225 7 6", "wait 1.1");
        // A manual drag from the button to the screen centre and on to x 50, over a side panel,
        // where it is released.
        Input.mousePosition = ((RectTransform)GameObject.Find("ButtonQuarter225").transform).ScreenRect().center;
        Input.SetMouseButton(0, true);
        Do("wait 0.3");
        Input.mousePosition = new Vector3(960, 540, 0);
        Do("wait 0.3");
        Input.mousePosition = new Vector3(50, 540, 0);
        Do("wait 0.3");
        Input.SetMouseButton(0, false);
        Do("wait 0.1");
        Assert.Empty(All<RailProject>());
        // The count minus 2 stays at 11, so neither attempt built a rail.
        Assert.Equal(11, All<Rail>().Length - 2);

        // A project's cancel button removes it and frees its cell.
        Do("drag ButtonQuarter225 4 5");
        var cancel = All<RailProject>().Single().transform.Find("cancelButton");
        // Taps the point of the cancel button's collider that the camera can see.
        Tap(Host.VisiblePoint(cancel.GetComponent<Collider>()));
        Do("wait 1.1");
        Assert.Empty(All<RailProject>());
        Assert.Null(RailAt(4, 5, 225, true));
        // The freed cell accepts a new piece again.
        Assert.True(ListOfRails.GetInstance().CheckAppendRail2(4, 5, 225, true));
        NoErrors();
    }

    [Fact]
    public void SwitchesAndSignals()
    {
        StartLevel2Map();
        // The fork's end is the piece the switch selects; tapping the short route's end switch
        // makes it that end, and isSwitched then reports 2.
        var fork = RailAt(5, 6, 315, false);
        var shortRoute = RailAt(7, 6, 315, true);
        Assert.NotSame(shortRoute, (Rail)fork.end);
        Tap(Host.VisiblePoint(shortRoute.colliderEndSwitch));
        Assert.Same(shortRoute, (Rail)fork.end);
        Assert.Equal(2, shortRoute.colliderEndSwitch.GetComponent<ISwitch>().isSwitched());

        // A train holding the joint keeps the switch where it is.
        SendTrain(Color.Red, Color.Yellow, 1);
        // Once mLockEnd is set by the passing train, a tap leaves the fork's end unchanged.
        RunUntil(() => fork.mLockEnd, 20);
        Tap(Host.VisiblePoint(shortRoute.colliderEndSwitch));
        Assert.Same(shortRoute, (Rail)fork.end);

        var signal = RailAt(8, 5, 225, true).begSvetofor;
        // Each tap on the signal toggles it: first red with its green lamp hidden, then green
        // again.
        Tap(Host.VisiblePoint(signal.GetComponent<Collider>()));
        Assert.False(signal.isGreen);
        Assert.False(signal.transform.Find("traffLite/green").gameObject.activeSelf);
        Tap(Host.VisiblePoint(signal.GetComponent<Collider>()));
        Assert.True(signal.isGreen);
        NoErrors();
    }

    [Fact]
    public void ATrainStopsAtARedSignalAndTurnsBack()
    {
        StartLevel2Map();
        OpenShortRoute();
        // The signal where the two curves of the short route meet, facing trains from the yellow city.
        var rail = RailAt(7, 6, 225, true);
        // SwitchStatus turns this signal red before the train is sent.
        rail.endSvetofor.SwitchStatus();
        var loco = SendTrain(Color.Yellow, Color.Red, 0);
        RunUntil(() => loco.direction == -1, 30);
        Assert.Same(rail, loco.GetCurRail());
        // Position plus end length stays within Mathf.PI * 10 with 0.01 slack, so the locomotive
        // has not run past that length on the rail.
        Assert.True(loco.position_on_rail + loco.length_of_end_point <= Mathf.PI * 10 + 0.01f);
        NoErrors();
    }

    [Fact]
    public void RailRemoval()
    {
        StartLevel2Map();
        // Removal mode shows the catcher on removable rails, but not on a city's output rail.
        Do("click ButtonDestroyRails");
        var middle = RailAt(4, 7, 315, false);
        Assert.True(middle.railCatcher.activeSelf);
        Assert.False(ListOfCities.GetInstance().listCities[Color.Red].outputRail.railCatcher.activeSelf);
        // The tap opens the confirm dialog; after OK the destroyed rail compares equal to null,
        // and both neighbours show their broken ends.
        Tap(Host.VisiblePoint(middle.railCatcher.GetComponent<Collider>()));
        Assert.True(Active("RailDestroyer/DialogDestroy"));
        Do("click OK");
        Assert.True(middle == null);
        Assert.Null(RailAt(4, 7, 315, false));
        Assert.True(ListOfCities.GetInstance().listCities[Color.Red].outputRail.breakEnd.activeSelf);
        Assert.True(RailAt(5, 6, 315, false).breakBeg.activeSelf);
        Assert.False(Active("RailDestroyer/DialogDestroy"));

        // A fork's branch removed: the other branch is the route, with no switch.
        var branch = RailAt(8, 7, 315, false);
        Tap(Host.VisiblePoint(branch.railCatcher.GetComponent<Collider>()));
        Do("click OK");
        var yellowOut = ListOfCities.GetInstance().listCities[Color.Yellow].outputRail;
        // With one branch gone, the yellow output ends on the other branch, end2 is cleared and
        // that piece's begin switch collider is disabled.
        Assert.Same(RailAt(7, 6, 225, true), (Rail)yellowOut.end);
        Assert.Null(yellowOut.end2);
        Assert.False(RailAt(7, 6, 225, true).colliderBegSwitch.enabled);
        Assert.True(RailAt(8, 5, 225, true).breakBeg.activeSelf);

        // Escape leaves the mode.
        Do("key Escape");
        Assert.False(RailAt(5, 6, 315, false).railCatcher.activeSelf);
        Assert.False(Active("PanelPause"));
        NoErrors();
    }

    [Fact]
    public void ARailUnderATrainOrACrashStays()
    {
        StartLevel2Map();
        OpenShortRoute();
        var loco = SendTrain(Color.Yellow, Color.Red, 1);
        // The train must be over 10 units into the short-route rail before the removal is tried.
        RunUntil(() => loco.GetCurRail() == RailAt(7, 6, 315, true) && loco.position_on_rail > 10, 20);
        var held = loco.GetCurRail();
        var destroyer = GameObject.Find("RailDestroyer").GetComponent<RailDestroyer>();
        Do("click ButtonDestroyRails");
        destroyer.SetRailSelected(RailAt(5, 6, 315, false));
        // OK is pressed only once the selected rail counts a blocked train, and the rail is then
        // kept.
        RunUntil(() => RailAt(5, 6, 315, false).m_iCountBlockedTrains > 0, 10);
        Do("click OK");
        Assert.NotNull(RailAt(5, 6, 315, false));
        NoErrors();
    }

    [Fact]
    public void RailRemovalTutorialRunsToItsEnd()
    {
        Host.FreshSave(3);
        Host.Start("scene2");
        St.whenNextTrain = float.MaxValue;
        // At 5.1 s the tutorial has paused time and shows its text.
        Do("wait 5.1");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("You can remove rails.", TextOf("TextTutorial"));
        // The tutorial taps aim 34 pixels below the button's centre.
        Vector2 button = ((RectTransform)GameObject.Find("ButtonDestroyRails").transform).ScreenRect().center - new Vector2(0, 34);
        Tap(new Vector2(960, 540));
        Tap(button);
        var rail = RailAt(2, 5, 225, true);
        // Taps 18 units along x from the centre of cell (2,5) to hit the rail (2,5,225) there.
        Tap(ScreenOf(new Vector3(Drag2.GetXFromCeilNum(2) + 18, 1, Drag2.GetZFromCeilNum(5))));
        Tap(ScreenOf(GameObject.Find("RailDestroyer/DialogDestroy/OK").transform.position));
        Assert.True(rail == null);
        // A second tap on the button ends the tutorial: time resumes, the TutorialRailDestroyer
        // flag is saved and the destroyer's bBlock is cleared.
        Tap(button);
        Assert.False(Active("TutorialPanel"));
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialRailDestroyer", 0));
        Assert.False(GameObject.Find("RailDestroyer").GetComponent<RailDestroyer>().bBlock);
        NoErrors();
    }

    [Fact]
    public void PlacementRefusesTakenCellsAndCrowdedJoints()
    {
        StartLevel2Map();
        var rails = ListOfRails.GetInstance();
        // (7,6,225) already holds a piece, while (6,3,225) is free.
        Assert.False(rails.CheckAppendRail2(7, 6, 225, true));
        Assert.True(rails.CheckAppendRail2(6, 3, 225, true));
        // Both cells at the piece's end already hold pieces.
        St.AppendRail(8, 1, 135, true);
        // One taken cell at the joint is still accepted; the second one at (8,3) makes the check
        // fail.
        Assert.True(rails.CheckAppendRail2(6, 3, 225, true));
        St.AppendRail(8, 3, 45, false);
        Assert.False(rails.CheckAppendRail2(6, 3, 225, true));
        // A project counts as taken.
        Assert.True(rails.CheckAppendRail2(4, 5, 225, true));
        // A pending project blocks its cell, and so does the rail it turns into.
        Do("drag ButtonQuarter225 4 5");
        Assert.False(rails.CheckAppendRail2(4, 5, 225, true));
        Do("wait 1.1");
        Assert.False(rails.CheckAppendRail2(4, 5, 225, true));
        NoErrors();
    }

    [Fact]
    public void SignalsStandWhereExactlyTwoCurvesMeet()
    {
        StartLevel2Map();
        // (8,5,225) and (8,5,315) meet alone: both carry a signal at that point.
        Assert.NotNull(RailAt(8, 5, 225, true).endSvetofor);
        Assert.NotNull(RailAt(8, 5, 315, true).begSvetofor);
        // A third piece at that point takes them away.
        St.AppendRail(10, 3, 135, true);
        Assert.Null(RailAt(8, 5, 225, true).endSvetofor);
        Assert.Null(RailAt(8, 5, 315, true).begSvetofor);
        NoErrors();
    }
}
