/// <summary>
/// Told by ListOfRails when a project is dropped and when its rail starts and finishes building.
/// </summary>
public interface IRailDragNotification
{
    void OnRailFinishDragProject(int ceilx, int ceilz, int rotation, bool isQuarter, ref RailProject inNewRail);
    void OnRailStartBuild(int ceilx, int ceilz, int rotation, bool isQuarter);
    void OnRailFinishBuild(int ceilx, int ceilz, int rotation, bool isQuarter);
}
