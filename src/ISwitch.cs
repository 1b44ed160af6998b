/// <summary>
/// A rail's clickable switch: 0 while off, otherwise which side it is on (1 beginning, 2 end).
/// </summary>
public interface ISwitch
{
    int isSwitched();
    void ClickSwitch();
}
