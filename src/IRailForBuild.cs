/// <summary>
/// What building the track needs from a piece: its cell and its links.
/// </summary>
public interface IRailForBuild
{
    bool SetPosition(int ceilx, int ceilz, int rotation);
    bool AppendBegRail(IRailForBuild in_beg);
    bool AppendEndRail(IRailForBuild in_end);
}
