/// <summary>
/// Starts with four cities, grows, and sends a train every 20 to 50 seconds.
/// </summary>
public class Level10 : LevelGrowing
{
    public Level10() : base(4, true, 20.0f, 50.0f)
    {
    }

    protected override void SetGoal()
    {
        GameMoney.GetInstance().SetGoal(100, -1, -1, 0, 2020);
    }
}
