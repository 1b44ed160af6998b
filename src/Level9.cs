/*
 * Starts with three cities, grows, and sends a train every 25 to 60 seconds; the level also
 * listens to train notifications and adds each delivered train's carriage count to parameter1.
 */
using System.Collections.Generic;

/// <summary>
/// Goal: carriages delivered, counted in GameMoney's parameter1.
/// </summary>
public class Level9 : LevelGrowing, ITrainNotification
{
    public Level9() : base(3, true, 25.0f, 60.0f)
    {
    }

    protected override void SetGoal()
    {
        // SetGoal runs only without a save, so a loaded game keeps its count.
        GameMoney.GetInstance().InitParameter1(0);
        GameMoney.GetInstance().SetGoal2(-1, -1, -1, 60, 0, 2020);
    }

    protected override void Start()
    {
        base.Start();
        ListOfTrains.GetInstance().SetTrainNotification(this);
    }

    public void OnTrainArchieved(LocomotiveScript.ColorOfTrain clr, List<int> listOfTypeCarriages)
    {
        // The repair train brings no list.
        if (listOfTypeCarriages != null)
            GameMoney.GetInstance().IncrementParameter1(listOfTypeCarriages.Count);
    }

    public void OnTrainOut()
    {
    }

    public void OnTrainCrashed()
    {
    }

    public void OnCrashFixed()
    {
    }
}
