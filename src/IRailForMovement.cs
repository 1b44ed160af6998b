/*
 * Declares what a train asks of the rail piece it runs on: its next position and rail, switch
 * locks, when it must turn back, where its transform goes, and switch settings.
 */
using UnityEngine;

/// <summary>
/// What a train needs from the piece it runs on.
/// </summary>
public interface IRailForMovement
{
    float GetNewPos(IRailForMovement from_rail, float position, ref sbyte new_direction);
    bool IsSwitchLocked(IRailForMovement rfm);
    /// <summary>
    /// The new position, direction and rail come back through the ref arguments.
    /// </summary>
    bool MoveToNewRailIfNeed(ref float position_on_rail, ref sbyte direction_on_rail, ref IRailForMovement newRail);
    bool CheckNeedInvertTrain(float position_on_rail, sbyte direction_on_rail, float length_of_end_point, ref float LengthForNextSecond);
    void GetMovement(float position, Transform objTransform, sbyte direction, float verticalposition, float max_speed_for_vertical_pos);
    void SetSwitcher(IRailForMovement rail, bool bSwitch);
    void SetSwitcherOffWithCollider(IRailForMovement rail);
}
