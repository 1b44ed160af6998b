/// <summary>
/// An extra rule that ListOfRails.CheckAppendRail2 asks last.
/// </summary>
public interface IAdditionalCheckRailsBuild
{
    bool CanRailBuild(int ceilx, int ceilz, int rotation, bool isQuarter);
}
