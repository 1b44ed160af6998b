/*
 * Runs one train (a locomotive and its carriages) along rails. Each frame it accelerates, moves
 * every car, and blocks rails at the leading end while unblocking them at the trailing end. It
 * flips the train at rail ends and delivers it when it leaves at the exit of a city of matching
 * colour. Collisions turn it into a crash that flies the cars toward the impact point. Its state
 * can be saved as plain values and rebuilt from them. The blocked-rail sets are shared state:
 * every path that removes the train must release them through UnblockRailsUnderTrain.
 */
using System.Collections.Generic;
using UnityEngine;
using ColorOfTrain = LocomotiveScript.ColorOfTrain;


/// <summary>
/// Something a locomotive can collide with. OnTriggerEnter uses it to skip its own train, skip cars
/// already crashing, and put both sides into a crash.
/// </summary>
public interface ICrashCarriage
{
    Rail GetCurRail();
    bool HasLoco(LocomotiveScript loco);
    bool isCrashing();
    void SetCrashTrain(Vector3 crashPoint);
}

public class LocomotiveScript : MonoBehaviour, ICrashCarriage
{
    public enum ColorOfTrain : byte
    {
        Red = 1,
        Yellow = 2,
        Green = 3,
        Blue = 4,
        Brown = 5,
        Gray = 6,
        Purple = 2,
        Pink = 3,
        peach = 6,
        LightBlue = 6,
        repair = 50,
        unknown = 100
    };
    /// <summary>
    /// Carriages in coupling order; the last one is the tail end and is cached in lastCarriage by
    /// SetColorOfAllTrain.
    /// </summary>
    public List<CarriageScript> listCarriages = new List<CarriageScript>();
    public float fCurSpeed;
    public float fMaxSpeed;
    public float fForce;
    public int iPrefabNum;
    public float full_distance;
    public float position_on_rail;
    /// <summary>
    /// +1 or -1: the sense of travel along cur_rail's own coordinate, so position_on_rail changes
    /// by fDistance times this value.
    /// </summary>
    public sbyte direction_onrail = 1;
    /// <summary>
    /// +1 when the locomotive leads, -1 when the train runs tail first; InvertTrain flips it
    /// together with every direction_onrail.
    /// </summary>
    public sbyte direction = 1;
    public IRailForMovement cur_rail;
    /// <summary>
    /// Null for a train with no carriages, in which case the locomotive is both ends of the train.
    /// </summary>
    private CarriageScript lastCarriage;
    public float length_of_end_point;
    public ColorOfTrain m_curColor;
    /// <summary>
    /// City colour whose train counter this train has incremented, or unknown when it is counted in
    /// no city.
    /// </summary>
    public ColorOfTrain curRailColor;

    /// <summary>
    /// Rails this train has locked, kept so they can be released on delivery or crash and written
    /// out by Serialize.
    /// </summary>
    public HashSet<Rail> blocked_rails_beg = new HashSet<Rail>(), blocked_rails_end = new HashSet<Rail>(), blocked_rails_remove = new HashSet<Rail>();
    
    /// <summary>
    /// Called when the train has fully left the field on its city's exit side. A train whose colour
    /// matches the rail earns 4 plus one per carriage (3 carriages give 7) and is removed. A repair
    /// train is removed without pay. Any other train turns back, and false is returned so Update
    /// keeps running.
    /// </summary>
    private bool CheckColorAndDo()
    {
        if (((Rail)cur_rail).cl == m_curColor)
        {
            GameMoney.GetInstance().IncrementMoney(4 + listCarriages.Count);
            GameMoney.GetInstance().IncrementCount();

            // Undoes the countTrains increment that MoveAllTrain made when the train first entered
            // this city's rail.
            ListOfCities.GetInstance().listCities[((Rail)cur_rail).cl].countTrains--;

            List<int> temp = new List<int>();
            foreach (CarriageScript cs in listCarriages)
            {
                temp.Add(cs.iPrefabNum);
            }
            ListOfTrains.GetInstance().OnTrainArchieved(m_curColor, temp);

            SoundManager.PlayGameFinishTrain();
            DestroyAllTrain();
            return true;
        }
        else if (m_curColor == ColorOfTrain.repair)
        {
            ListOfCities.GetInstance().listCities[((Rail)cur_rail).cl].countTrains--;

            ListOfTrains.GetInstance().OnTrainArchieved(m_curColor, null);
            DestroyAllTrain();
            return true;
        }
        else
        {
            InvertTrain();
            return false;
        }
    }

    /// <summary>
    /// Releases every lock this train holds, using the unlock that matches each set's lock kind.
    /// </summary>
    private void UnblockRailsUnderTrain()
    {
        foreach (Rail r in blocked_rails_beg)
        {
            r.UnlockBeg();
        }
        foreach (Rail r in blocked_rails_end)
        {
            r.UnlockEnd();
        }
        foreach (Rail r in blocked_rails_remove)
        {
            r.UnlockRailRemove();
        }
    }
    
    /// <summary>
    /// Must unblock before destroying, or the rails would stay locked with no train to release
    /// them.
    /// </summary>
    public void DestroyAllTrain()
    {
        ListOfTrains.GetInstance().RemoveTrain(this);

        UnblockRailsUnderTrain();

        foreach (CarriageScript cs in listCarriages)
        {
            Destroy(cs.gameObject);
        }
        Destroy(gameObject);
    }

    // Use this for initialization
    void Start()
    {

    }

    public startup st;
    Vector3 endPointOfCrash;
    Vector3 curPointOfCrash;
    float distanceCrash;
    float curdistance;
    public bool bCrash = false;

    // Update is called once per frame
    void Update()
    {
        if (bCrash)
        {
            // curdistance grows at the same 8 units per second that MoveTowards moves
            // horizontally, so it tracks the distance already flown toward the crash point.
            curdistance += Time.deltaTime * 8;
            curPointOfCrash = transform.position;
            curPointOfCrash.y = 0;
            curPointOfCrash = Vector3.MoveTowards(curPointOfCrash, endPointOfCrash, Time.deltaTime * 8);
            // Parabolic hop: height is zero at the start and at curdistance equal to
            // distanceCrash, and peaks at half way. With distanceCrash 4 and curdistance 2 the
            // height is (-4 + 8) / 4 * 4 = 4. Past distanceCrash it turns negative and keeps
            // falling.
            curPointOfCrash.y = (-curdistance * curdistance + distanceCrash * curdistance) / distanceCrash * 4f;
            transform.position = curPointOfCrash;
            transform.Rotate(0, 5f, 0);
        }
        else
        {
            if (fCurSpeed < fMaxSpeed)
            {
                // Heavier trains accelerate more slowly: with fForce 6 and one carriage the speed
                // rises by 6 / 3 = 2 per second, clamped to fMaxSpeed below.
                fCurSpeed += fForce / (2 + listCarriages.Count) * Time.deltaTime;
                if (fCurSpeed > fMaxSpeed)
                {
                    fCurSpeed = fMaxSpeed;
                }
            }
            if (smoke)
            {
                smoke.SetSpeedLoco(fCurSpeed, direction);
            }
            fDistance = Time.deltaTime * fCurSpeed;
            // The end check runs on the leading end: the locomotive going forward, or the last
            // carriage going backward (the locomotive when there are none). fDistance is passed by
            // ref, so the check can change the step that MoveAllTrain then applies.
            if ((direction == 1 && cur_rail.CheckNeedInvertTrain(position_on_rail, direction_onrail, length_of_end_point, ref fDistance))
                || (direction == -1 && lastCarriage == null && cur_rail.CheckNeedInvertTrain(position_on_rail, direction_onrail, length_of_end_point, ref fDistance))
                || (direction == -1 && lastCarriage != null && lastCarriage.cur_rail.CheckNeedInvertTrain(lastCarriage.position_on_rail, lastCarriage.direction_onrail, lastCarriage.length_of_end_point, ref fDistance))
                )
            {
                // Moves first so the step set by the check is applied, then reverses; InvertTrain
                // zeroes the speed, so the smoke is refreshed with the new values.
                MoveAllTrain();

                InvertTrain();

                if (smoke)
                {
                    smoke.SetSpeedLoco(fCurSpeed, direction);
                }
                return;
            }

            MoveAllTrain();

            // Only rails with a city colour can lead to a delivery.
            if (((Rail)cur_rail).cl != ColorOfTrain.unknown)
            {
                // проверка на перестановку у активного города
                if (
                    (transform.position.z < -2.6 - length_of_end_point / 1.1 && (lastCarriage == null || lastCarriage.transform.position.z < -2.6 - lastCarriage.length_of_end_point / 1.1)) ||
                    (transform.position.z > 102.6 + length_of_end_point / 1.1 && (lastCarriage == null || lastCarriage.transform.position.z > 102.6 + lastCarriage.length_of_end_point / 1.1))
                    )
                {
                    // A train that leaves a city in the wrong sense is not delivered and keeps
                    // running.
                    if (direction_onrail == ListOfCities.GetInstance().listCities[((Rail)cur_rail).cl].directionToExit)
                    {
                        if (CheckColorAndDo() == true)
                        {
                            return;
                        }
                    }
                }
            }
        }
    }

    float fDistance;

    /// <summary>
    /// Advances the locomotive and each carriage by fDistance, updates rail locks at both ends,
    /// handles switching to the next rail and city counting, then places the locomotive's
    /// transform.
    /// </summary>
    public void MoveAllTrain()
    {
        position_on_rail += fDistance * direction_onrail;
        full_distance += fDistance;
        foreach(CarriageScript cs in listCarriages)
        {
            cs.MoveCarriage(fDistance);
        }

        {
            // Going forward, the locomotive leads, so it locks rails ahead and the tail releases
            // rails behind. Going backward, the roles swap. Without carriages the locomotive does
            // both.
            if (direction == 1)
            {
                ((Rail)cur_rail).CheckRailForBlock(position_on_rail, direction_onrail, length_of_end_point, ref blocked_rails_beg, ref blocked_rails_end, ref blocked_rails_remove);
                if (lastCarriage != null)
                {
                    ((Rail)lastCarriage.cur_rail).CheckRailForUnblock(lastCarriage.position_on_rail, lastCarriage.direction_onrail, lastCarriage.length_of_end_point, ref blocked_rails_beg, ref blocked_rails_end, ref blocked_rails_remove);
                }
                else
                {
                    ((Rail)cur_rail).CheckRailForUnblock(position_on_rail, direction_onrail, length_of_end_point, ref blocked_rails_beg, ref blocked_rails_end, ref blocked_rails_remove);
                }
            }
            else
            {
                // direction == -1
                ((Rail)cur_rail).CheckRailForUnblock(position_on_rail, direction_onrail, length_of_end_point, ref blocked_rails_beg, ref blocked_rails_end, ref blocked_rails_remove);
                if (lastCarriage == null)
                {
                    ((Rail)cur_rail).CheckRailForBlock(position_on_rail, direction_onrail, length_of_end_point, ref blocked_rails_beg, ref blocked_rails_end, ref blocked_rails_remove);
                }
                else
                {
                    ((Rail)lastCarriage.cur_rail).CheckRailForBlock(lastCarriage.position_on_rail, lastCarriage.direction_onrail, lastCarriage.length_of_end_point, ref blocked_rails_beg, ref blocked_rails_end, ref blocked_rails_remove);
                }
            }
        }

        // MoveToNewRailIfNeed can replace cur_rail, position_on_rail and direction_onrail when the
        // locomotive passes a rail end.
        if (cur_rail.MoveToNewRailIfNeed(ref position_on_rail, ref direction_onrail, ref cur_rail))
        {
            // The city count rises when the leading end enters a coloured rail. curRailColor makes
            // sure it is counted at most once.
            if (lastCarriage == null || direction == 1)
            {
                if (((Rail)cur_rail).cl != ColorOfTrain.unknown && curRailColor == ColorOfTrain.unknown)
                {
                    curRailColor = ((Rail)cur_rail).cl;
                    ListOfCities.GetInstance().listCities[curRailColor].countTrains++;
                }
            }
            // The count falls when the trailing end, which is the locomotive when going backward
            // or when there are no carriages, reaches an uncoloured rail again.
            if (lastCarriage == null || direction == -1)
            {
                if (((Rail)cur_rail).cl == ColorOfTrain.unknown && curRailColor != ColorOfTrain.unknown)
                {
                    ListOfCities.GetInstance().listCities[curRailColor].countTrains--;
                    curRailColor = ColorOfTrain.unknown;
                }
            }
        }
        // The sign direction_onrail * direction gives the facing for the model, so a reversed
        // train is drawn facing the other way.
        cur_rail.GetMovement(position_on_rail, transform, (sbyte)(direction_onrail * direction), full_distance, fMaxSpeed);
    }

    /// <summary>
    /// Stops the train dead and reverses every car. Positions are unchanged, so the former tail
    /// becomes the leading end on the next frame.
    /// </summary>
    public void InvertTrain()
    {
        fCurSpeed = 0;
        direction = (sbyte)-direction;
        direction_onrail = (sbyte)-direction_onrail;
        foreach (CarriageScript cs in listCarriages)
        {
            cs.direction_onrail = (sbyte)-cs.direction_onrail;
        }
    }

    /// <summary>
    /// Also completes setup: carriages are numbered from 1 in list order, lastCarriage and smoke
    /// are taken from here, so it must run after listCarriages is filled and before Update depends
    /// on them.
    /// </summary>
    public void SetColorOfAllTrain(ColorOfTrain inColor, Material texture)
    {
        m_curColor = inColor;

        foreach (Transform t in transform)
        {
            // Only renderers named Col1 under children named Loco (or Carriage below) get the
            // colour material.
            if (t.name.StartsWith("Loco"))
            {
                foreach (Transform el in t)
                {
                    if (el.name.StartsWith("Col1"))
                    {
                        el.GetComponent<Renderer>().material = texture;
                    }
                }
            }
        }

        int num = 1;

        foreach (CarriageScript car in listCarriages)
        {
            foreach (Transform t in car.transform)
            {
                if (t.name.StartsWith("Carriage"))
                {
                    foreach (Transform el in t)
                    {
                        if (el.name.StartsWith("Col1"))
                        {
                            el.GetComponent<Renderer>().material = texture;
                        }
                    }
                }
            }

            car.num = num++;
        }


        lastCarriage = listCarriages.Count == 0 ? null : listCarriages[listCarriages.Count-1];


        Transform smokeTransform = transform.Find("Particle System");
        if (smokeTransform != null)
        {
            smoke = smokeTransform.GetComponent<SmokeFromLoco>();
        }
    }

    SmokeFromLoco smoke;
    
    /// <summary>
    /// Handles hits only while intact, then lets a crashing train vanish on touching a crash site.
    /// A non-repair train that hits a Crash object is already crashing when the second check runs,
    /// so its locomotive is destroyed in the same call.
    /// </summary>
    void OnTriggerEnter(Collider collision)
    {
        if (!bCrash)
        {
            if (collision.gameObject.CompareTag("Carriage"))
            {
                ICrashCarriage ccs = collision.gameObject.GetComponent<ICrashCarriage>();
                // Ignores the train's own carriages and cars already in a crash, so one collision
                // is not counted twice.
                if (ccs.HasLoco(this) || ccs.isCrashing())
                {
                    return;
                }
                if (ccs.GetCurRail().AdditionalCheckForCrash((Rail)cur_rail))
                {
                    return;
                }
                // The impact point is flattened to the ground so both trains fly toward the same
                // spot.
                Vector3 pos = collision.ClosestPointOnBounds(transform.position);
                pos.y = 0;
                st.AppendCrash(pos, true, (Rail)cur_rail, ccs.GetCurRail());
                ccs.SetCrashTrain(pos);
                SetCrashTrain(pos);
            }
            else if (collision.gameObject.CompareTag("Crash"))
            {
                // A repair train clears the crash site at a cost of 1 money and stops in place
                // instead of crashing.
                if (m_curColor == ColorOfTrain.repair)
                {
                    ListOfTrains.GetInstance().OnCrashFixed(collision.gameObject.GetComponent<CrashInfo>());
                    Destroy(collision.gameObject);

                    GameMoney.GetInstance().IncrementMoney(-1);

                    fCurSpeed = 0;
                }
                else
                {
                    st.AppendOnlyExplosion(collision.gameObject.transform.position);

                    SetCrashTrain(collision.gameObject.transform.position);

                    // The crashed train's rail is recorded on the crash site it hit.
                    collision.gameObject.GetComponent<CrashInfo>().AddBlockedRail((Rail)cur_rail);
                }
            }
        }
        if (bCrash)
        {
            if (collision.gameObject.CompareTag("Crash"))
            {
                Destroy(gameObject);
            }
        }
    }
    
    /// <summary>
    /// Removal from ListOfTrains happens before the bCrash guard, so repeated calls still remove
    /// the train but apply the penalty and setup only once.
    /// </summary>
    public void SetCrashTrain(Vector3 crashPoint)
    {
        ListOfTrains.GetInstance().RemoveTrain(this);

        if (bCrash)
        {
            return;
        }

        if (smoke)
        {
            smoke.gameObject.SetActive(false);
        }

        UnblockRailsUnderTrain();

        if (curRailColor != ColorOfTrain.unknown)
        {
            ListOfCities.GetInstance().listCities[curRailColor].countTrains--;
        }
        // Penalty is 1 plus one per carriage: a train with 2 carriages loses 3.
        GameMoney.GetInstance().IncrementMoney((-1) - listCarriages.Count);
        
        bCrash = true;
        endPointOfCrash = crashPoint;
        curPointOfCrash = transform.position;
        distanceCrash = Vector3.Distance(crashPoint, transform.position);
        foreach (CarriageScript cs in listCarriages)
        {
            // Each carriage is enabled and given its own start point and distance so it flies its
            // own arc to the shared crash point.
            cs.enabled = true;
            cs.bCrash = true;
            cs.endPointOfCrash = crashPoint;
            cs.curPointOfCrash = cs.transform.position;
            cs.distanceCrash = Vector3.Distance(crashPoint, cs.transform.position);
            // Cars with x above 500 are destroyed at once instead of flying.
            if (cs.transform.position.x > 500)
            {
                Destroy(cs.gameObject);
            }
        }
        if (transform.position.x > 500)
        {
            Destroy(gameObject);
        }
    }
    
    public bool HasLoco(LocomotiveScript loco)
    {
        return loco == this;
    }

    public bool isCrashing()
    {
        return bCrash;
    }

    /// <summary>
    /// Rails are stored as one int: rotateAngle * 1000 + mceilx * 10 + mceilz, plus 1000000 for a
    /// quarter rail. Angle 90, x 3, z 4 gives 90034, or 1090034 when quarter. UnSerialize reads the
    /// flag with a greater-than 1000000 test.
    /// </summary>
    public LevelSerializer.LocomotiveInfo Serialize()
    {
        LevelSerializer.LocomotiveInfo ret = new LevelSerializer.LocomotiveInfo()
        {
            fCurSpeed = fCurSpeed,
            fMaxSpeed = fMaxSpeed,
            fForce = fForce,
            iPrefabNum = iPrefabNum,
            full_distance = full_distance,
            position_on_rail = position_on_rail,
            cur_rail = (int)((Rail)cur_rail).rotateAngle * 1000 + ((Rail)cur_rail).mceilx * 10 + ((Rail)cur_rail).mceilz + (((Rail)cur_rail).b_isQuarter ? 1000000 : 0),
            direction_onrail = direction_onrail,
            direction = direction,
            listCarriages = new LevelSerializer.CarriageInfo[listCarriages.Count],
            length_of_end_point = length_of_end_point,
            m_curColor = m_curColor,
            curRailColor = curRailColor,
            blocked_rails_beg = new int[blocked_rails_beg.Count],
            blocked_rails_end = new int[blocked_rails_end.Count],
            blocked_rails_remove = new int[blocked_rails_remove.Count],
            x = transform.position.x,
            y = transform.position.y,
            z = transform.position.z,
            rx = transform.eulerAngles.x,
            ry = transform.eulerAngles.y,
            rz = transform.eulerAngles.z
        };
        // Carriages are written in list order; UnSerialize reads them back by the same index.
        int num = 0;
        foreach(CarriageScript cs in listCarriages)
        {
            ret.listCarriages[num] = cs.Serialize();
            num++;
        }
        // Blocked rails are written in the sets' enumeration order; the order carries no meaning
        // because they are read back into sets.
        num = 0;
        foreach (Rail r in blocked_rails_beg)
        {
            ret.blocked_rails_beg[num] = (int)r.rotateAngle * 1000 + r.mceilx * 10 + r.mceilz + (r.b_isQuarter ? 1000000 : 0);
            num++;
        }
        num = 0;
        foreach (Rail r in blocked_rails_end)
        {
            ret.blocked_rails_end[num] = (int)r.rotateAngle * 1000 + r.mceilx * 10 + r.mceilz + (r.b_isQuarter ? 1000000 : 0);
            num++;
        }
        num = 0;
        foreach (Rail r in blocked_rails_remove)
        {
            ret.blocked_rails_remove[num] = (int)r.rotateAngle * 1000 + r.mceilx * 10 + r.mceilz + (r.b_isQuarter ? 1000000 : 0);
            num++;
        }

        return ret;
    }

    /// <summary>
    /// Expects listCarriages to be filled already with the same number of carriages as saved,
    /// because they are restored by index. Each saved blocked rail is re-locked so the rails match
    /// the restored train.
    /// </summary>
    public void UnSerialize(LevelSerializer.LocomotiveInfo li)
    {
        fCurSpeed = li.fCurSpeed;
        fMaxSpeed = li.fMaxSpeed;
        fForce = li.fForce;
        iPrefabNum = li.iPrefabNum;
        full_distance = li.full_distance;
        position_on_rail = li.position_on_rail;
        // Removes the quarter flag before the lookup and passes it as a separate bool: 1090034
        // becomes rail 90034, quarter true.
        cur_rail = ListOfRails.GetInstance().GetRail(li.cur_rail > 1000000 ? li.cur_rail - 1000000 : li.cur_rail, li.cur_rail > 1000000);
        direction_onrail = li.direction_onrail;
        direction = li.direction;
        length_of_end_point = li.length_of_end_point;
        m_curColor = li.m_curColor;
        curRailColor = li.curRailColor;
        int num = 0;
        foreach (CarriageScript cs in listCarriages)
        {
            cs.UnSerialize(li.listCarriages[num]);
            num++;
        }
        for (num = 0; num < li.blocked_rails_beg.Length; num++)
        {
            Rail r = ListOfRails.GetInstance().GetRail(li.blocked_rails_beg[num] > 1000000 ? li.blocked_rails_beg[num] - 1000000 : li.blocked_rails_beg[num], li.blocked_rails_beg[num] > 1000000);
            blocked_rails_beg.Add(r);
            r.LockBeg();
        }
        for (num = 0; num < li.blocked_rails_end.Length; num++)
        {
            Rail r = ListOfRails.GetInstance().GetRail(li.blocked_rails_end[num] > 1000000 ? li.blocked_rails_end[num] - 1000000 : li.blocked_rails_end[num], li.blocked_rails_end[num] > 1000000);
            blocked_rails_end.Add(r);
            r.LockEnd();
        }
        for (num = 0; num < li.blocked_rails_remove.Length; num++)
        {
            Rail r = ListOfRails.GetInstance().GetRail(li.blocked_rails_remove[num] > 1000000 ? li.blocked_rails_remove[num] - 1000000 : li.blocked_rails_remove[num], li.blocked_rails_remove[num] > 1000000);
            // Blocks for removal only when the rail was not already in the set, so a duplicate
            // entry is not blocked twice; the begin and end locks above are applied for every
            // entry.
            if (blocked_rails_remove.Add(r))
            {
                r.BlockRailRemove();
            }
        }
    }

    public Rail GetCurRail()
    {
        return (Rail)cur_rail;
    }
}
