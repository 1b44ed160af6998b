using System.Collections.Generic;

/// <summary>
/// Told by ListOfTrains of trains delivered or crashed and crashes repaired.
/// </summary>
public interface ITrainNotification
{
    void OnTrainOut();
    void OnTrainCrashed();
    void OnTrainArchieved(LocomotiveScript.ColorOfTrain clr, List<int> listOfTypeCarriages);
    void OnCrashFixed();
}
