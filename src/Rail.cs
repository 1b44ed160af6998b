/*
 * Defines one piece of railway track, either straight or a quarter-circle arc, and how trains move
 * along it and pass onto linked pieces. Each end holds up to two candidate neighbours (beg1/beg2,
 * end1/end2); the active one (beg/end) is the one trains take, and toggling it is what a switch
 * does. A moving train calls MoveToNewRailIfNeed to cross pieces, CheckNeedInvertTrain to stop at
 * dead ends, misset switches or red signals, and CheckRailForBlock/CheckRailForUnblock to lock
 * switches while it passes. Lock flags, switch arrow materials and a per-rail counter of passing
 * trains are shared across neighbouring pieces, and every neighbour is cast to Rail.
 */
using System.Collections.Generic;
using UnityEngine;

public class Rail : MonoBehaviour, IRailForMovement, IRailForBuild
{
    /// <summary>
    /// Candidate neighbours at the beginning: beg1 is filled first and beg2 only when the end
    /// forks; beg always equals one of them or is null.
    /// </summary>
    public IRailForMovement beg1;
    public IRailForMovement beg2;
    public IRailForMovement beg;  // used for move by ride or from ride
    /// <summary>
    /// Candidate neighbours at the far end, with the same rules as beg1/beg2 and end.
    /// </summary>
    public IRailForMovement end1;
    public IRailForMovement end2;
    public IRailForMovement end;

    public int mceilx;
    public int mceilz;
    /// <summary>
    /// For an arc this is the curve radius; for a straight piece GetMaxLength uses it directly as
    /// the track length.
    /// </summary>
    public float radius = 20.0f;

    public float rotateAngle;
    /// <summary>
    /// Train colour that owns this rail; unknown marks ordinary track, and other colours tie lock
    /// changes to a city in ListOfCities.
    /// </summary>
    public LocomotiveScript.ColorOfTrain cl = LocomotiveScript.ColorOfTrain.unknown;
    /// <summary>
    /// Arc length of a quarter circle, πr/2, computed once from radius at construction: radius 20
    /// gives about 31.42.
    /// </summary>
    private float maxLength2;

    public bool b_isQuarter;

    // switchers
    public Renderer rendererBegSwitch;
    public Renderer rendererEndSwitch;

    public Collider colliderBegSwitch;
    public Collider colliderEndSwitch;

    // svetofory
    public Svetofor begSvetofor;
    public Svetofor endSvetofor;
    public Svetofor prefabSvetofor;


    // breaks
    public GameObject breakBeg;
    public GameObject breakEnd;

    private Vector3 translationVector;
    float current_angle_pos;
    float posx, posz;

    public static Material materialLockedSwitch;
    public static Material materialUnlockedSwitch;
    /// <summary>
    /// True while a train holds the switch at that end; Switch refuses to toggle a locked end.
    /// </summary>
    public bool mLockBeg;
    public bool mLockEnd;


    public GameObject railCatcher;
    public Renderer rndrForSelecting;


    /// <summary>
    /// Number of trains currently holding this rail through blocked_rails_remove; BlockRailRemove
    /// and UnlockRailRemove keep it in step.
    /// </summary>
    public int m_iCountBlockedTrains;

    public Rail()
    {
        maxLength2 = Mathf.PI * radius / 2.0f;
        translationVector = new Vector3();
    }

    /// <summary>
    /// Travel length along the piece: the quarter-arc length for curves, the radius value for
    /// straight pieces.
    /// </summary>
    protected float GetMaxLength()
    {
        return b_isQuarter ? maxLength2 : radius;
    }

    void Start()
    {
        enabled = false;
    }

    /// <summary>
    /// Converts the distance a train has overshot into a position on this rail. Entering from beg
    /// keeps the distance and sets direction +1; entering from any other rail measures it back from
    /// the far end with direction -1. Example: straight length 20, overshoot 3 from the end side
    /// gives position 17, direction -1.
    /// </summary>
    public float GetNewPos(IRailForMovement from_rail, float position, ref sbyte new_direction)
    {
        if (from_rail == beg)
        {
            new_direction = 1;
            return position;
        }

        new_direction = -1;
        return GetMaxLength() - position;
    }
    /// <summary>
    /// True when rfm is not the active neighbour at either end, meaning this rail's switch
    /// currently leads away from rfm.
    /// </summary>
    public bool IsSwitchLocked(IRailForMovement rfm)
    {
        return beg != rfm && end != rfm;
    }
    /// <summary>
    /// Hands the train to the active neighbour once its position leaves 0..GetMaxLength, passing
    /// only the overshoot. Example: position -2.5 goes to beg with 2.5 as the distance into that
    /// rail.
    /// </summary>
    public bool MoveToNewRailIfNeed(ref float position_on_rail, ref sbyte direction_on_rail, ref IRailForMovement newRail)
    {
        if (position_on_rail < 0)
        {
            newRail = beg;
            position_on_rail = newRail.GetNewPos(this, -position_on_rail, ref direction_on_rail);
            return true;
        }
        else if (position_on_rail > GetMaxLength())
        {
            newRail = end;
            position_on_rail = newRail.GetNewPos(this, position_on_rail - GetMaxLength(), ref direction_on_rail);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Decides whether the step the train plans this frame must be cut short, and if so shrinks
    /// LengthForNextSecond to the distance left and returns true. Only the end the train is heading
    /// toward is checked (-1 means toward beg). Example: position 10, end point 2, step 9, no beg:
    /// 10-2-9 = -1, so the step becomes 8.
    /// </summary>
    public bool CheckNeedInvertTrain(float position_on_rail, sbyte direction_on_rail, float length_of_end_point, ref float LengthForNextSecond)
    {
        if (direction_on_rail == -1)
        {
            if (beg == null)
            {
                if (position_on_rail - length_of_end_point - LengthForNextSecond <= 0)
                {
                    LengthForNextSecond = position_on_rail - length_of_end_point;
                    return true;
                }
            }
            else if (beg.IsSwitchLocked(this))
            {
                // A switch set away from this rail makes the train stop 7 units earlier than a
                // dead end would, clamped so the step never goes negative.
                if (position_on_rail - length_of_end_point - 7 - LengthForNextSecond <= 0)
                {
                    LengthForNextSecond = Mathf.Max(position_on_rail - length_of_end_point - 7, 0);
                    return true;
                }
            }
            else if (begSvetofor != null && !begSvetofor.isGreen && position_on_rail > length_of_end_point && position_on_rail - LengthForNextSecond <= length_of_end_point)
            {
                LengthForNextSecond = position_on_rail - length_of_end_point;
                return true;
            }
        }
        else
        {
            if (end == null)
            {
                if (position_on_rail + length_of_end_point + LengthForNextSecond >= GetMaxLength())
                {
                    LengthForNextSecond = GetMaxLength() - position_on_rail - length_of_end_point;
                    return true;
                }
            }
            else if (end.IsSwitchLocked(this))
            {
                if (position_on_rail + length_of_end_point + 7 + LengthForNextSecond >= GetMaxLength())
                {
                    LengthForNextSecond = Mathf.Max(GetMaxLength() - position_on_rail - length_of_end_point - 7, 0);
                    return true;
                }
            }
            else if (endSvetofor != null && !endSvetofor.isGreen && position_on_rail + length_of_end_point < GetMaxLength() && position_on_rail + length_of_end_point + LengthForNextSecond >= GetMaxLength())
            {
                LengthForNextSecond = GetMaxLength() - position_on_rail - length_of_end_point;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// When the train's front comes within length_of_end_point of the end it is heading to, locks
    /// that end and the neighbour's end that points back here. The neighbour's beg is locked if its
    /// active beg is this rail, and its end otherwise. The !mLockBeg/!mLockEnd test keeps this to
    /// one time per approach.
    /// </summary>
    public bool CheckRailForBlock(float position_on_rail, sbyte direction_on_rail, float length_of_end_point, ref HashSet<Rail> blocked_rails_beg, ref HashSet<Rail> blocked_rails_end, ref HashSet<Rail> blocked_rails_remove)
    {
        if (direction_on_rail == -1 && position_on_rail <= length_of_end_point && beg != null && !mLockBeg)
        {
            LockBeg();
            blocked_rails_beg.Add(this);

            if (((Rail)beg).beg == this)
            {
                ((Rail)beg).LockBeg();
                blocked_rails_beg.Add((Rail)beg);

                // HashSet.Add returns true only the first time, so the neighbour's removal counter
                // rises once per train's set, not once per call.
                if (blocked_rails_remove.Add((Rail)beg))
                {
                    ((Rail)beg).BlockRailRemove();
                }
            }
            else
            {
                ((Rail)beg).LockEnd();
                blocked_rails_end.Add((Rail)beg);

                if (blocked_rails_remove.Add((Rail)beg))
                {
                    ((Rail)beg).BlockRailRemove();
                }
            }
            return true;
        }
        else if (direction_on_rail == 1 && position_on_rail >= GetMaxLength() - length_of_end_point && end != null && !mLockEnd)
        {
            LockEnd();
            blocked_rails_end.Add(this);


            if (((Rail)end).beg == this)
            {
                ((Rail)end).LockBeg();
                blocked_rails_beg.Add((Rail)end);

                if (blocked_rails_remove.Add((Rail)end))
                {
                    ((Rail)end).BlockRailRemove();
                }
            }
            else
            {
                ((Rail)end).LockEnd();
                blocked_rails_end.Add((Rail)end);

                if (blocked_rails_remove.Add((Rail)end))
                {
                    ((Rail)end).BlockRailRemove();
                }
            }
            return true;
        }
        return false;
    }
    public bool CheckRailForUnblock(float position_on_rail, sbyte direction_on_rail, float length_of_end_point, ref HashSet<Rail> blocked_rails_beg, ref HashSet<Rail> blocked_rails_end, ref HashSet<Rail> blocked_rails_remove)
    {
        // Mirrors CheckRailForBlock: the lock at beg is released once a train moving away from it
        // (direction +1) has travelled past length_of_end_point.
        if (direction_on_rail == 1 && position_on_rail >= length_of_end_point && beg != null && mLockBeg)
        {
            UnlockBeg();
            blocked_rails_beg.Remove(this);

            if (((Rail)beg).beg == this)
            {
                ((Rail)beg).UnlockBeg();
                blocked_rails_beg.Remove((Rail)beg);

                // Remove returns true only if the rail was recorded, so the counter drops exactly
                // once for each earlier increment.
                if (blocked_rails_remove.Remove((Rail)beg))
                {
                    ((Rail)beg).UnlockRailRemove();
                }
            }
            else
            {
                ((Rail)beg).UnlockEnd();
                blocked_rails_end.Remove((Rail)beg);

                if (blocked_rails_remove.Remove((Rail)beg))
                {
                    ((Rail)beg).UnlockRailRemove();
                }
            }
            return true;
        }
        else if (direction_on_rail == -1 && position_on_rail <= GetMaxLength() - length_of_end_point && end != null && mLockEnd)
        {
            UnlockEnd();
            blocked_rails_end.Remove(this);


            if (((Rail)end).beg == this)
            {
                ((Rail)end).UnlockBeg();
                blocked_rails_beg.Remove((Rail)end);

                if (blocked_rails_remove.Remove((Rail)end))
                {
                    ((Rail)end).UnlockRailRemove();
                }
            }
            else
            {
                ((Rail)end).UnlockEnd();
                blocked_rails_end.Remove((Rail)end);

                if (blocked_rails_remove.Remove((Rail)end))
                {
                    ((Rail)end).UnlockRailRemove();
                }
            }
            return true;
        }
        return false;
    }



    /// <summary>
    /// Places objTransform on the track at the given distance and turns it to face the direction of
    /// travel, flipping 180° when direction is negative. Height bobs by ±0.09 around 2.739 as a
    /// cosine of verticalposition scaled by max_speed_for_vertical_pos.
    /// </summary>
    public void GetMovement(float position,
                            Transform objTransform,
                            sbyte direction,
                            float verticalposition,
                            float max_speed_for_vertical_pos)
    {
        if (this.b_isQuarter)
        {
            // The angle starts at rotateAngle+180 and grows 180° per πr of travel, so the full
            // quarter length πr/2 adds exactly 90°.
            current_angle_pos = (this.rotateAngle + 180.0f + 180.0f * position / (Mathf.PI * radius)) * Mathf.Deg2Rad;
            translationVector.Set(posx + Mathf.Sin(current_angle_pos) * radius,
                                  Mathf.Cos(verticalposition * 12.0f / max_speed_for_vertical_pos) * 0.09f + 2.739f,
                                  posz + Mathf.Cos(current_angle_pos) * radius);
            objTransform.position = translationVector;

            translationVector.Set(0, current_angle_pos * Mathf.Rad2Deg + (direction < 0 ? 180 : 0), 0);
            objTransform.eulerAngles = translationVector;
        }
        else
        {
            // Straight pieces run diagonally: each unit of travel moves 1/√2 in x and z, so
            // position 20 shifts both by about 14.14. At rotateAngle 45 the x offset is negated.
            translationVector.Set(posx + position / Mathf.Sqrt(2) * (this.rotateAngle == 45.0f ? -1 : 1),
                                  Mathf.Cos(verticalposition * 12.0f / max_speed_for_vertical_pos) * 0.09f + 2.739f,
                                  posz - position / Mathf.Sqrt(2));
            objTransform.position = translationVector;

            translationVector.Set(0, this.rotateAngle + 90.0f + (direction < 0 ? 180 : 0), 0);
            objTransform.eulerAngles = translationVector;

        }
    }

    /// <summary>
    /// Stores the grid cell and turns it into the world centre used by GetMovement and signal
    /// placement; it returns true in every case.
    /// </summary>
    public bool SetPosition(int ceilx, int ceilz, int rotation)
    {
        mceilx = ceilx;
        mceilz = ceilz;
        posx = Drag2.GetXFromCeilNum(mceilx);
        posz = Drag2.GetZFromCeilNum(mceilz);
        this.rotateAngle = rotation;

        return true;
    }

    /// <summary>
    /// Loads both shared switch materials the first time only, so any number of calls costs one
    /// load each.
    /// </summary>
    public static void InitStaticMaterial()
    {
        if (materialLockedSwitch == null)
        {
            materialLockedSwitch = Resources.Load("Materials/RailwayArrowMaterialLocked") as Material;
        }
        if (materialUnlockedSwitch == null)
        {
            materialUnlockedSwitch = Resources.Load("Materials/RailwayArrowMaterialUnlocked") as Material;
        }
    }
    /// <summary>
    /// Called on a neighbour for one of its forked ends. The collider stays enabled so the switch
    /// can still be clicked, and the arrow is shown only for the selected branch.
    /// </summary>
    public void SetSwitcher(IRailForMovement rail, bool bSwitch)
    {
        if (beg1 == rail || beg2 == rail)
        {
            colliderBegSwitch.enabled = true;
            rendererBegSwitch.enabled = bSwitch;
        }
        else if (end1 == rail || end2 == rail)
        {
            colliderEndSwitch.enabled = true;
            rendererEndSwitch.enabled = bSwitch;
        }
    }

    public void SetSwitcherOffWithCollider(IRailForMovement rail)
    {
        if (beg1 == rail || beg2 == rail)
        {
            colliderBegSwitch.enabled = false;
            rendererBegSwitch.enabled = false;
        }
        else if (end1 == rail || end2 == rail)
        {
            colliderEndSwitch.enabled = false;
            rendererEndSwitch.enabled = false;
        }
    }

    /// <summary>
    /// Only the first link at each end is matched. The active link is cleared as well and the break
    /// object is shown, so CheckNeedInvertTrain treats that end as a dead end.
    /// </summary>
    public void SetSwitcherOffAndPutBreak(IRailForMovement rail)
    {
        if (beg1 == rail)
        {
            colliderBegSwitch.enabled = false;
            rendererBegSwitch.enabled = false;
            breakBeg.SetActive(true);

            beg1 = null;
            beg = null;
        }
        else if (end1 == rail)
        {
            colliderEndSwitch.enabled = false;
            rendererEndSwitch.enabled = false;
            breakEnd.SetActive(true);

            end1 = null;
            end = null;
        }
    }

    /// <summary>
    /// Drops one branch of a fork. When beg1/end1 goes, the second branch moves into slot 1, and
    /// the remaining branch becomes active with its switch indicator turned off because the end no
    /// longer forks.
    /// </summary>
    public void ClearRail1to2(IRailForMovement rail)
    {
        if (beg2 == rail)
        {
            beg2 = null;
            beg = beg1;
            beg1.SetSwitcherOffWithCollider(this);
        }
        else if (beg1 == rail)
        {
            beg1 = beg2;
            beg2 = null;
            beg = beg1;
            beg1.SetSwitcherOffWithCollider(this);
        }
        else if (end2 == rail)
        {
            end2 = null;
            end = end1;
            end1.SetSwitcherOffWithCollider(this);
        }
        else if (end1 == rail)
        {
            end1 = end2;
            end2 = null;
            end = end1;
            end1.SetSwitcherOffWithCollider(this);
        }
    }

    /// <summary>
    /// Redraws the arrows for each forked end: the active branch shows its arrow and the other
    /// hides it.
    /// </summary>
    public void SyncSwitcher()
    {
        if (beg1 != null && beg2 != null)
        {
            beg.SetSwitcher(this, true);
            (beg == beg1 ? beg2 : beg1).SetSwitcher(this, false);
        }
        if (end1 != null && end2 != null)
        {
            end.SetSwitcher(this, true);
            (end == end1 ? end2 : end1).SetSwitcher(this, false);

        }
    }

    /// <summary>
    /// Toggles the switch on the active end neighbour. If that worked and this rail also forks at
    /// its end, the other branch's switch is toggled too, without redrawing arrows.
    /// </summary>
    public void ClickSwitchEnd()
    {
        if (end == null)
            return;
        if (((Rail)end).Switch(this, true) && end2 != null)
            ((Rail)(end == end1 ? end2 : end1)).Switch(this, false);
    }
    public void ClickSwitchBeg()
    {
        if (beg == null)
            return;
        if (((Rail)beg).Switch(this, true) && beg2 != null)
            ((Rail)(beg == beg1 ? beg2 : beg1)).Switch(this, false);
    }

    /// <summary>
    /// Returns false when the matching end has no second branch or is locked by a passing train.
    /// bNeedSwitch decides whether the arrows on both branch rails are redrawn.
    /// </summary>
    private bool Switch(IRailForMovement rail, bool bNeedSwitch)
    {
        if (beg1 == rail || beg2 == rail)
        {
            if (beg2 == null || mLockBeg)
            {
                return false;
            }

            beg = (beg == beg1 ? beg2 : beg1);
            if (bNeedSwitch)
            {
                beg.SetSwitcher(this, true);
                (beg == beg1 ? beg2 : beg1).SetSwitcher(this, false);
            }
            return true;
        }
        else if (end1 == rail || end2 == rail)
        {
            if (end2 == null || mLockEnd)
            {
                return false;
            }

            end = (end == end1 ? end2 : end1);

            if (bNeedSwitch)
            {
                end.SetSwitcher(this, true);
                (end == end1 ? end2 : end1).SetSwitcher(this, false);

            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The first link becomes active and hides the break; a second is stored as an alternative that
    /// stays inactive; a third is refused.
    /// </summary>
    public bool AppendBegRail(IRailForBuild in_beg)
    {
        if (beg1 == null)
        {
            beg1 = (IRailForMovement)in_beg;
            beg = (IRailForMovement)in_beg;
            breakBeg.SetActive(false);
            return true;
        }
        else if (beg2 == null)
        {
            beg2 = (IRailForMovement)in_beg;
            return true;
        }
        else
        {
            return false;
        }
    }
    public bool AppendEndRail(IRailForBuild in_end)
    {
        if (end1 == null)
        {
            end1 = (IRailForMovement)in_end;
            end = (IRailForMovement)in_end;
            breakEnd.SetActive(false);
            return true;
        }
        else if (end2 == null)
        {
            end2 = (IRailForMovement)in_end;
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool CheckAddRailBeg()
    {
        return beg1 == null || beg2 == null;
    }
    public bool CheckAddRailEnd()
    {
        return end1 == null || end2 == null;
    }
    /// <summary>
    /// 0 selects the beginning; any other value selects the end.
    /// </summary>
    public void DestroyBreak(int bType)
    {
        if (bType == 0)
        {
            breakBeg.SetActive(false);
        }
        else
        {
            breakEnd.SetActive(false);
        }
    }
    /// <summary>
    /// Marks a lock on the switch arrow only when the beginning forks. The material goes on the
    /// active neighbour's end that faces this rail.
    /// </summary>
    public void LockBeg()
    {
        mLockBeg = true;
        if (beg2 != null)
        {
            if (((Rail)beg).beg == this)
            {
                ((Rail)beg).rendererBegSwitch.material = materialLockedSwitch;
            }
            else
            {
                ((Rail)beg).rendererEndSwitch.material = materialLockedSwitch;
            }
        }

        // Only coloured rails with radius under 100 do this, and only when that city's
        // directionToExit is 1; LockEnd uses -1 instead.
        if (cl != LocomotiveScript.ColorOfTrain.unknown && this.radius < 100.0f && ListOfCities.GetInstance().listCities[cl].directionToExit == 1)
            ListOfCities.GetInstance().listCities[cl].blockedCity = true;
    }
    public void UnlockBeg()
    {
        mLockBeg = false;
        if (beg2 != null)
        {
            if (((Rail)beg).beg == this)
            {
                ((Rail)beg).rendererBegSwitch.material = materialUnlockedSwitch;
            }
            else
            {
                ((Rail)beg).rendererEndSwitch.material = materialUnlockedSwitch;
            }
        }

        if (cl != LocomotiveScript.ColorOfTrain.unknown && this.radius < 100.0f && ListOfCities.GetInstance().listCities[cl].directionToExit == 1)
            ListOfCities.GetInstance().listCities[cl].blockedCity = false;
    }

    public void LockEnd()
    {
        mLockEnd = true;
        if (end2 != null)
        {
            if (((Rail)end).beg == this)
            {
                ((Rail)end).rendererBegSwitch.material = materialLockedSwitch;
            }
            else
            {
                ((Rail)end).rendererEndSwitch.material = materialLockedSwitch;
            }
        }

        if (cl != LocomotiveScript.ColorOfTrain.unknown && this.radius < 100.0f && ListOfCities.GetInstance().listCities[cl].directionToExit == -1)
            ListOfCities.GetInstance().listCities[cl].blockedCity = true;
    }
    public void UnlockEnd()
    {
        mLockEnd = false;
        if (end2 != null)
        {
            if (((Rail)end).beg == this)
            {
                ((Rail)end).rendererBegSwitch.material = materialUnlockedSwitch;
            }
            else
            {
                ((Rail)end).rendererEndSwitch.material = materialUnlockedSwitch;
            }
        }

        if (cl != LocomotiveScript.ColorOfTrain.unknown && this.radius < 100.0f && ListOfCities.GetInstance().listCities[cl].directionToExit == -1)
            ListOfCities.GetInstance().listCities[cl].blockedCity = false;
    }

    public void AppendSvetoforBeg()
    {
        // Only quarter pieces get a signal, and only when the neighbour is also under radius 100.
        // It is placed 22.5 units from the cell centre at rotateAngle+180 and parented to this
        // rail so it goes when the rail is removed.
        if (b_isQuarter && begSvetofor == null && this.beg != null && ((Rail)this.beg).radius < 100.0f)
        {
            translationVector.Set(posx + Mathf.Sin((this.rotateAngle + 180.0f) * Mathf.Deg2Rad) * 22.5f,
                                  0,
                                  posz + Mathf.Cos((this.rotateAngle + 180.0f) * Mathf.Deg2Rad) * 22.5f);
            begSvetofor = Instantiate<Svetofor>(prefabSvetofor, translationVector, Quaternion.Euler(0, rotateAngle + 180, 0), gameObject.transform).gameObject.GetComponent<Svetofor>();
        }
    }

    public void RemoveSvetoforBeg()
    {
        if (begSvetofor != null)
        {
            Destroy(begSvetofor.gameObject);
            begSvetofor = null;
        }
    }


    public void AppendSvetoforEnd()
    {
        if (b_isQuarter && endSvetofor == null && this.end != null && ((Rail)this.end).radius < 100.0f)
        {
            // The end signal sits 17.5 units out at rotateAngle+270 and faces rotateAngle+90.
            translationVector.Set(posx + Mathf.Sin((this.rotateAngle + 270.0f) * Mathf.Deg2Rad) * 17.5f,
                                  0,
                                  posz + Mathf.Cos((this.rotateAngle + 270.0f) * Mathf.Deg2Rad) * 17.5f);
            endSvetofor = Instantiate<Svetofor>(prefabSvetofor, translationVector, Quaternion.Euler(0, rotateAngle + 90, 0), gameObject.transform).gameObject.GetComponent<Svetofor>();
        }
    }

    public void RemoveSvetoforEnd()
    {
        if (endSvetofor != null)
        {
            Destroy(endSvetofor.gameObject);
            endSvetofor = null;
        }
    }

    public void Optimize()
    {
        // send signal to ListOfRails
        ListOfRails.GetInstance().NotifyRailFinishBuild(mceilx, mceilz, (int)this.rotateAngle, this.b_isQuarter);
    }


    /// <summary>
    /// Coloured rails never show the catcher.
    /// </summary>
    public void SetRailcatcher(bool bOn)
    {
        if (cl == LocomotiveScript.ColorOfTrain.unknown)
        {
            railCatcher.SetActive(bOn);
        }
    }

    /// <summary>
    /// The renderer is looked up once on first use and cached.
    /// </summary>
    public void SetRailSelected(Material material)
    {
        if (rndrForSelecting == null)
        {
            rndrForSelecting = transform.Find("loftMain/Substrate").GetComponent<Renderer>();
        }
        rndrForSelecting.material = material;
    }

    /// <summary>
    /// Key made from the angle plus 1 for quarters, so a straight and a curve at the same angle get
    /// different keys.
    /// </summary>
    public int GetIndexForDelete()
    {
        return (int)rotateAngle + (b_isQuarter ? 1 : 0);
    }
    /// <summary>
    /// Forward distance from fromIndex around a 360 circle. Example: key 90 from 270 gives
    /// 360+90-270 = 180; an equal key gives 360, not 0.
    /// </summary>
    public int GetLengthFromIndex(int fromIndex)
    {
        return GetIndexForDelete() > fromIndex ?
            GetIndexForDelete() - fromIndex :
            360 + GetIndexForDelete() - fromIndex;
    }

    public void BlockRailRemove()
    {
        m_iCountBlockedTrains++;
    }
    public void UnlockRailRemove()
    {
        m_iCountBlockedTrains--;
    }


    /// <summary>
    /// True when r is another rail that shares any neighbour with this one, links to this rail
    /// while this rail's active link does not lead back, or holds this rail as an inactive branch.
    /// </summary>
    public bool AdditionalCheckForCrash(Rail r)
    {
        return
        this != r &&
        (
          r.beg == beg1 ||
          r.beg == beg2 ||
          r.beg == end1 ||
          r.beg == end2 ||
          r.end == beg1 ||
          r.end == beg2 ||
          r.end == end1 ||
          r.end == end2 ||
          (
            r.beg == this &&
            ((Rail)r.beg).beg != r &&
            ((Rail)r.beg).end != r
          ) ||
          (
            r.end == this &&
            ((Rail)r.end).beg != r &&
            ((Rail)r.end).end != r
          ) ||
          (
            r.beg != this &&
            (
              r.beg1 == this ||
              r.beg2 == this
            )
          ) ||
          (
            r.end != this &&
            (
              r.end1 == this ||
              r.end2 == this
            )
          )
        );
    }
}
