/*
 * Plays the game's scripted tutorial hints as a player would, checking each hint's text before
 * acting on it. The tests tap screen points or named controls through Host and Do, then call
 * RunUntil with a limit until the tutorial panel shows again. Step and Open read the hint label
 * and the panel's active state on every access.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>
    /// Read again on each access, so every assertion sees the hint shown at that moment.
    /// </summary>
    static string Step => TextOf("TextTutorial");
    static bool Open => Active("TutorialPanel");

    [Fact]
    public void Tutorials()
    {
        Host.FreshSave(1);
        Host.Start("scene2");
        RunUntil(() => Open, 3);
        Assert.Equal("A train waits at the station.", Step);
        // While a hint is shown, the game clock stands at zero.
        Assert.Equal(0, Time.timeScale);
        // A tap at the screen centre dismisses a hint that asks for no other action.
        Host.Tap(new Vector2(960, 540));
        RunUntil(() => Open, 4);
        Assert.Equal("Drag the curve onto the field.", Step);
        // Only the highlighted cell takes a rail.
        Assert.False(ListOfRails.GetInstance().CheckAppendRail2(6, 3, 225, true));
        Do("drag ButtonQuarter315 7 6");
        RunUntil(() => Open, 3);
        Assert.Equal("The rail is being built.", Step);
        Host.Tap(new Vector2(960, 540));
        RunUntil(() => Open, 3);
        Assert.Equal("Build two straight rails.", Step);
        Do("drag ButtonStraight315 8 7", "drag ButtonStraight315 6 5");
        RunUntil(() => Open, 5);
        Assert.Equal("Set the signal and the switches.", Step);

        // The curve built at cell 7,6 with heading 315 holds the signal and end switch tapped
        // next.
        var curve = RailAt(7, 6, 315, true);
        Host.Tap(Host.VisiblePoint(curve.begSvetofor.GetComponent<Collider>()));
        Host.Tap(Host.VisiblePoint(curve.colliderEndSwitch));
        Host.Tap(Host.VisiblePoint(RailAt(7, 6, 225, true).colliderBegSwitch));
        // Acting on the hint closes it, and the next hint waits for the train to move on, hence
        // the larger limit.
        Assert.False(Open);
        RunUntil(() => Open, 25);
        Assert.Equal("Set the switch back.", Step);
        Host.Tap(Host.VisiblePoint(curve.colliderEndSwitch));
        Assert.False(Open);
        RunUntil(() => Open, 90);
        Assert.Equal("The train has arrived.", Step);
        Host.Tap(new Vector2(960, 540));
        RunUntil(() => Open, 90);
        Assert.Equal("Trains crashed: send a repair train.", Step);
        Do("click ButtonRepair");
        // Only the highlighted button repairs.
        Assert.False(GameObject.Find("Button1").GetComponent<Button>().interactable);
        Do("click Button2");
        RunUntil(() => Open, 90);
        Assert.Equal("The tutorial is over.", Step);
        Host.Tap(new Vector2(960, 540));
        // Dismissing the last hint opens the next-level panel, and the level counter is 2.
        Assert.True(Active("PanelNextLevel"));
        Assert.Equal(2, Money.level);
        NoErrors();
    }

    [Fact]
    public void Level2BonusAndHangarHints()
    {
        StartLevel(2);
        RunUntil(() => Open, 4);
        Assert.Equal("This button calls an extra train.", Step);
        Host.Tap(new Vector2(960, 540));
        // These taps change the hint at once, with no RunUntil between them.
        Host.Tap(new Vector2(960, 540));
        Assert.Equal("This button doubles the speed.", Step);
        Host.Tap(new Vector2(960, 540));
        Assert.False(Open);
        // Once the last hint closes, the clock runs at normal speed again.
        Assert.Equal(1, Time.timeScale);

        Reset();
        StartLevel(6);
        RunUntil(() => Open, 4);
        Assert.Equal("The hangar is open now.", Step);
        Host.Tap(new Vector2(960, 540));
        Host.Tap(new Vector2(960, 540));
        Assert.False(Open);
        NoErrors();
    }
}
