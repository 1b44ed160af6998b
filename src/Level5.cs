/// <summary>
/// Starts with three cities, grows, and sends a train every 30 to 70 seconds.
/// </summary>
public class Level5 : LevelGrowing
{
    public Level5() : base(3, true, 30.0f, 70.0f)
    {
    }

    protected override void SetGoal()
    {
        GameMoney.GetInstance().SetGoal(50, -1, -1, 0, 2020);
    }
}
