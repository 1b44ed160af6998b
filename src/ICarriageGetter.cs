/// <summary>
/// Chooses the carriage prefab for a new train in place of a random one.
/// </summary>
public interface ICarriageGetter
{
    int getNumCarriage();
}
