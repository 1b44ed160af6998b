/*
 * Moves one carriage of a train along rails, starts crashes on collision, and animates the
 * carriage flying off once it has crashed. MoveCarriage advances position_on_rail and lets the
 * current rail hand the carriage on to the next rail. The rail then places the transform. When the
 * rearmost carriage changes rails, it also updates the locomotive's colour and the city train
 * counters. Only the rearmost carriage starts a new crash, and every crash is routed through the
 * locomotive. Serialize and UnSerialize store the current rail as one integer key that ListOfRails
 * resolves.
 */
using UnityEngine;

public class CarriageScript : MonoBehaviour, ICrashCarriage
{
    //ссылка на паровоз к которому привязан вагон
    public LocomotiveScript locomotive;
    //какую модель вагона нужно сгенерировать
    public int iPrefabNum = 0;
    //положение вагона на рельсе
    public float position_on_rail = 0;
    //да меняется будет это значение
    public IRailForMovement cur_rail = null;
    //на какое растояние вагон должен передвинуться на следующем шаге
    public float length_of_end_point = 0;
    //движется сзади
    public bool isLast = false;
    //направление движения по рельсам, если 1, то в том направлении, который был задан при создании рельса 0->13, если -1, тогда наоборот
    public sbyte direction_onrail = 1;

    public int num = 1;
    //ссылка на скрипт обработки событий
    public startup st;

    public Vector3 curPointOfCrash;
    public Vector3 endPointOfCrash;
    public float distanceCrash;
    float curdistance;
    public bool bCrash;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // While crashed, the carriage moves horizontally toward endPointOfCrash at 8 units per
        // second, follows a parabolic height over the distance travelled, and spins 5 degrees per
        // frame.
        if (bCrash)
        {
            curdistance += Time.deltaTime * 8f;
            curPointOfCrash = transform.position;
            curPointOfCrash.y = 0;
            curPointOfCrash = Vector3.MoveTowards(curPointOfCrash, endPointOfCrash, Time.deltaTime * 8f);
            // Height is 4·d·(D−d)/D, with d = curdistance and D = distanceCrash. It is zero at d =
            // 0 and d = D and highest at d = D/2; with D = 10, d = 5 gives (−25 + 50)/10 · 4 = 10.
            curPointOfCrash.y = (-curdistance*curdistance+distanceCrash*curdistance)/distanceCrash * 4;
            transform.position = curPointOfCrash;
            transform.Rotate(0, 5, 0);
        }
    }

    public void MoveCarriage(float fDistance)
    {
        // direction_onrail flips the sign, so the same forward distance moves backward along a
        // rail built the other way.
        position_on_rail += fDistance * direction_onrail;

        // The rail may replace cur_rail and rewrite the position and direction through the ref
        // arguments; a true result means the carriage crossed onto another rail.
        if (cur_rail.MoveToNewRailIfNeed(ref position_on_rail, ref direction_onrail, ref cur_rail))
        {
            //если это сзаднего вагон переходит на новый рельс, тогда можно посчитать, что здесь заканчивается тоннель и меняется цвет поезда
            if (isLast)
            {
                // Moving forward onto an uncoloured rail while holding a colour, the train leaves
                // that colour's city count. Moving backward onto a coloured rail without a colour,
                // it takes that colour and joins its count.
                if (locomotive.direction == 1 && ((Rail)cur_rail).cl == LocomotiveScript.ColorOfTrain.unknown
                    && locomotive.curRailColor != LocomotiveScript.ColorOfTrain.unknown)
                {
                        ListOfCities.GetInstance().listCities[locomotive.curRailColor].countTrains--;
                        locomotive.curRailColor = LocomotiveScript.ColorOfTrain.unknown;
                }
                if (locomotive.direction == -1 && ((Rail)cur_rail).cl != LocomotiveScript.ColorOfTrain.unknown
                    && locomotive.curRailColor == LocomotiveScript.ColorOfTrain.unknown)
                {
                    locomotive.curRailColor = ((Rail)cur_rail).cl;
                        ListOfCities.GetInstance().listCities[locomotive.curRailColor].countTrains++;
                }
            }
        }

        // The direction passed combines the carriage's rail direction with the locomotive's. The
        // distance grows with num: full_distance 50, fMaxSpeed 1.5 and num 2 give 50 + 12 = 62.
        cur_rail.GetMovement(position_on_rail, transform, (sbyte)(direction_onrail * locomotive.direction), locomotive.full_distance + locomotive.fMaxSpeed*4*num, locomotive.fMaxSpeed);
    }

    void OnTriggerEnter(Collider collision)
    {
        // Only a rearmost carriage that has not crashed yet starts a new crash.
        if (!bCrash && isLast)
        {
            if (collision.gameObject.CompareTag("Carriage"))
            {
                ICrashCarriage otherTrain = collision.gameObject.GetComponent<ICrashCarriage>();
                // There is no crash against a carriage of the same locomotive or against a train
                // already crashing. There is also none when the other rail's
                // AdditionalCheckForCrash returns true for this rail.
                if (otherTrain.HasLoco(locomotive))
                {
                    return;
                }
                if (otherTrain.isCrashing())
                {
                    return;
                }

                if (otherTrain.GetCurRail().AdditionalCheckForCrash((Rail)cur_rail))
                {
                    return;
                }

                // The contact point is flattened to ground level before it is reported and passed
                // to both trains.
                Vector3 point = collision.ClosestPointOnBounds(transform.position);

                point.y = 0;
                st.AppendCrash(point, true, (Rail)cur_rail, otherTrain.GetCurRail());

                otherTrain.SetCrashTrain(point);
                SetCrashTrain(point);
            }
            else if (collision.gameObject.CompareTag("Crash"))
            {
                // On hitting an existing wreck, only an explosion is shown and this train crashes
                // at the wreck's position. The wreck also records the current rail as blocked.
                st.AppendOnlyExplosion(collision.gameObject.transform.position);
                SetCrashTrain(collision.gameObject.transform.position);
                collision.gameObject.GetComponent<CrashInfo>().AddBlockedRail((Rail)cur_rail);
            }
        }

        // A crashed carriage that touches a wreck object is removed.
        if (bCrash)
        {
            if (collision.gameObject.CompareTag("Crash"))
            {
                Destroy(gameObject);
            }
        }
    }

    public void SetCrashTrain(Vector3 crashPoint)
    {
        // Once the crash has started, repeated calls return early; otherwise the whole train
        // crashes through its locomotive.
        if (bCrash)
        {
            return;
        }
        locomotive.SetCrashTrain(crashPoint);
    }

    public bool HasLoco(LocomotiveScript loco)
    {
        return loco == locomotive;
    }

    public bool isCrashing()
    {
        return bCrash;
    }

    public LevelSerializer.CarriageInfo Serialize()
    {
        // The rail key is rotateAngle·1000 + mceilx·10 + mceilz, plus 1000000 for quarter rails.
        // For example, angle 45, cell (3, 4) and quarter give 45000 + 30 + 4 + 1000000 = 1045034.
        LevelSerializer.CarriageInfo inf = new LevelSerializer.CarriageInfo
        {
            iPrefabNum = iPrefabNum,
            position_on_rail = position_on_rail,
            cur_rail = (int)((Rail)cur_rail).rotateAngle*1000 + ((Rail)cur_rail).mceilx * 10 + ((Rail)cur_rail).mceilz + (((Rail)cur_rail).b_isQuarter?1000000:0),
            direction_onrail = direction_onrail,
            length_of_end_point = length_of_end_point,
            x=transform.position.x,
            y = transform.position.y,
            z = transform.position.z,
            rx = transform.eulerAngles.x,
            ry = transform.eulerAngles.y,
            rz = transform.eulerAngles.z
        };
        return inf;
    }

    public void UnSerialize(LevelSerializer.CarriageInfo ci)
    {
        iPrefabNum = ci.iPrefabNum;
        position_on_rail = ci.position_on_rail;
        // Keys above 1000000 are quarter rails, and the flag is stripped before lookup, so 1045034
        // looks up 45034 with quarter set.
        cur_rail = ListOfRails.GetInstance().GetRail(ci.cur_rail > 1000000?ci.cur_rail-1000000:ci.cur_rail,(ci.cur_rail > 1000000));
        direction_onrail = ci.direction_onrail;
        length_of_end_point = ci.length_of_end_point;
    }

    public Rail GetCurRail()
    {
        return (Rail)this.cur_rail;
    }
}
