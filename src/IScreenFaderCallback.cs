/// <summary>
/// Told by ScreenFader when a fade has finished.
/// </summary>
public interface IScreenFaderCallback
{
    void OnStopFaderDark();
    void OnStopFaderLight();
}
