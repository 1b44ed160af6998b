/// <summary>
/// Starts with four cities and never founds more; a train comes every 25 to 60 seconds.
/// </summary>
public class Level7 : LevelGrowing
{
    public Level7() : base(4, false, 25.0f, 60.0f)
    {
    }

    protected override void SetGoal()
    {
        GameMoney.GetInstance().SetGoal(-1, 40, -1, 0, 2020);
    }
}
