/// <summary>
/// Starts with two cities, grows, and sends a train every 25 to 60 seconds.
/// </summary>
public class Level8 : LevelGrowing
{
    public Level8() : base(2, true, 25.0f, 60.0f)
    {
    }

    protected override void SetGoal()
    {
        GameMoney.GetInstance().SetGoal(-1, -1, 1950, 0, 2020);
    }
}
