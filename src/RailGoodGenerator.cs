/*
 * Spawns bonus rails, coin score areas and curve bonus pieces at grid cells, and registers or
 * removes them in ListOfRails and ListOfScoreRails. Start clears the rail bonus list and resets
 * coins, so those lists begin empty for each scene.
 */
using UnityEngine;

public class RailGoodGenerator : MonoBehaviour
{
    public Transform prefabRailGood;
    public Transform prefabCoinGood;
    protected Vector3 posWorld;


    void Start()
    {
        enabled = false;
        ListOfRails.GetInstance().ClearRailBonus();
        ListOfScoreRails.GetInstance().SetCoinsJustStart();
    }

    public void CreateRailAndBreakWithScore(int ceilx, int ceilz, int rotation, LocomotiveScript.ColorOfTrain colorOfND = LocomotiveScript.ColorOfTrain.unknown)
    {
        Transform railbonus = Instantiate(prefabRailGood, transform);
        Rail r = railbonus.GetComponent<Rail>();
        posWorld = new Vector3(Drag2.GetXFromCeilNum(ceilx), 0, Drag2.GetZFromCeilNum(ceilz));
        r.rotateAngle = rotation;
        // The model is turned 90° less than the rail's logical angle, the same offset
        // CreateCurveBonus uses.
        railbonus.SetPositionAndRotation(posWorld, Quaternion.Euler(0, rotation - 90.0f, 0));

        if (!ListOfRails.GetInstance().AddRailBonusRail(ceilx, ceilz, rotation))
        {
            Debug.LogError("AddRailBonusRail() - " + ceilx + " " + ceilz + " " + rotation);
        }

        // A coloured bonus rail gets radius 30. It is unlocked and then locked at both ends, which
        // updates its city's blocked state through the Lock/Unlock methods.
        if (colorOfND != LocomotiveScript.ColorOfTrain.unknown)
        {
            r.cl = colorOfND;
            r.radius = 30.0f;
            r.UnlockBeg();
            r.UnlockEnd();
            r.LockBeg();
            r.LockEnd();
        }
    }

    public void CreateAndSetScoreArea(int ceilx, int ceilz, int rotation, int scoreForGetting, bool b_isQuarter)
    {
        // Zero or negative scores create nothing, and DeleteScoreArea skips them the same way, so
        // creation and removal stay matched.
        if (scoreForGetting <= 0)
            return;

        Transform scoreForGet = Instantiate(prefabCoinGood, transform);

        float rot2 = rotation;
        if (!b_isQuarter) rot2 += 45.0f;
        if ((rot2 == 45.0f) || (rot2 == 90 + 45) || (rot2 == 180 + 45) || (rot2 == 270 + 45))
        {
            posWorld = new Vector3(Drag2.GetXFromCeilNum(ceilx),
                                   0,
                                   Drag2.GetZFromCeilNum(ceilz));
        }
        else if ((rot2 == 45 + 180) || (rot2 == 45 + 270) || (rot2 == 45 + 180 + 180) || (rot2 == 45 + 180 + 180 + 90))
        {
            posWorld = new Vector3(Drag2.GetXFromCeilNum(ceilx),
                                   0,
                                   Drag2.GetZFromCeilNum(ceilz));
        }
        else
        {
            posWorld = new Vector3(Drag2.GetXFromCeilNum(ceilx),
                                   0,
                                   Drag2.GetZFromCeilNum(ceilz));
        }

        // Coins on quarters are turned 33° back from the rotation; straight pieces are turned a
        // further 30°.
        float rot1;
        if (b_isQuarter)
        {
            rot1 = rotation - 33.0f;
        }
        else
        {
            rot1 = rotation - 30.0f - 33.0f;
        }
        scoreForGet.localPosition = posWorld;
        scoreForGet.rotation = Quaternion.Euler(0, rot1, 0);

        if (!ListOfScoreRails.GetInstance().AddScoreRail(ceilx, ceilz, rotation, scoreForGetting, b_isQuarter, scoreForGet))
        {
            Debug.LogError("AddScoreRail() - " + ceilx + " " + ceilz + " " + rotation + " " + b_isQuarter);
        }
    }

    public void DeleteScoreArea(int ceilx, int ceilz, int rotation, int scoreForGetting, bool b_isQuarter)
    {
        if (scoreForGetting <= 0)
            return;

        Transform scoreForGet;
        // The coin object is destroyed only when the registry returned it; otherwise an error is
        // logged.
        if (ListOfScoreRails.GetInstance().RemoveRailForScoreToArray(ceilx, ceilz, rotation, scoreForGetting, b_isQuarter, out scoreForGet) && scoreForGet != null)
        {
            Destroy(scoreForGet.gameObject);
        }
        else
        {
            Debug.LogError("RemoveRailForScoreToArray() - " + ceilx + " " + ceilz + " " + rotation);
        }
    }

    public void CreateCurveBonus(int ceilx, int ceilz, int rotation, bool b_isQuarter)
    {
        Transform currentGO = Instantiate(prefabRailGood, transform);
        Rail cFor = currentGO.GetComponent<Rail>();
        cFor.radius = 30.0f;
        cFor.b_isQuarter = b_isQuarter;

        cFor.SetPosition(ceilx, ceilz, rotation);
        cFor.cl = LocomotiveScript.ColorOfTrain.unknown;

        currentGO.gameObject.transform.localEulerAngles = new Vector3(0, rotation - 90, 0);
    }


    public Transform blackSmoke;
    /// <summary>
    /// Every frame the smoke object is moved back to a distant point.
    /// </summary>
    void Update()
    {
        blackSmoke.position = new Vector3(-9999, -9999, -9999);
    }
    public Transform explosionPrefab;

    public void CreateExplosion(Vector3 vector3)
    {
    }
}
