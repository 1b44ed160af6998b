/// <summary>
/// Starts with two cities, grows, and sends a train every 20 to 50 seconds.
/// </summary>
public class LevelUnlimit : LevelGrowing
{
    public LevelUnlimit() : base(2, true, 20.0f, 50.0f)
    {
    }

    protected override void SetGoal()
    {
        GameMoney.GetInstance().SetGoal(-1, 50, -1, 0, 2020);
    }
}
