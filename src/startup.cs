/*
 * Builds and runs a level scene: rails, cities with station houses, trains, crashes and saving on
 * quit. Start loads a save for levels above 1, or otherwise clears the static waiting-train queue,
 * then adds the level component. AppendNewCity places a house, a hidden off-grid city rail and an
 * output rail linked to it, and registers the CityInfo in ListOfCities. AppendTrain spawns a
 * locomotive and its carriages on that hidden rail and locks the joint between the two rails. When
 * a city is blocked or already has a train, AddTaskToSpawnTrain queues the request in static
 * counters and on the station's fine counter, and Update drains that queue as cities free up.
 */
using System.Collections.Generic;
using UnityEngine;

public class startup : MonoBehaviour {
    public GameObject prefabRailQuarter;
    public GameObject prefabRailStraight;
    public GameObject[] prefabLocomotives;
    public GameObject[] prefabCarriage;
    public GameObject[] prefabHouse;
    public float whenNextTrain;
    public MainCameraScript mainCameraScript;
    /// <summary>
    /// Indexed by train color minus one, so color 1 uses element 0.
    /// </summary>
    public Material[] StationsColor2;
    /// <summary>
    /// When null, carriages use a random prefab index from 0 to 13.
    /// </summary>
    public ICarriageGetter carriagegetter;
    public Transform RailsContainer;
    public GameObject crashPrefab;
    public GameObject crashExplosion;
    public RailDestroyer railDestroyer;
    public GameObject prefabRepair;

    /// <summary>
    /// Scratch vector shared by every spawn method, each of which sets it before calling
    /// Instantiate.
    /// </summary>
    private Vector3 pos = new Vector3();

    // Use this for initialization
    void Start() {
        Rail.InitStaticMaterial();
        // The && skips loading on level 1; a failed load also falls through to clearing the queue.
        if (GameMoney.GetInstance().level > 1 && LevelSerializer.UnSerialize(this))
            bHasSave = true;
        else {
            // The queue is static, so it would otherwise carry over counts from an earlier scene.
            ClearBisyTrains();
        }

        // Levels 1 to 5 hide the hangar button; any level that is not 1 to 10 gets LevelUnlimit.
        switch (GameMoney.GetInstance().level) {
            case 1:
                GameObject.Find("ButtonAngar").SetActive(false);
                gameObject.AddComponent<LevelTutorial>();
                break;
            case 2:
                GameObject.Find("ButtonAngar").SetActive(false);
                gameObject.AddComponent<Level2>();
                // Only a fresh start of level 2 grants the bonus, so reloading a save does not
                // grant it again.
                if (!bHasSave)
                    mainCameraScript.AddBonus();
                break;
            case 3:
                GameObject.Find("ButtonAngar").SetActive(false);
                gameObject.AddComponent<Level3>();
                break;
            case 4:
                GameObject.Find("ButtonAngar").SetActive(false);
                gameObject.AddComponent<Level4>();
                break;
            case 5:
                GameObject.Find("ButtonAngar").SetActive(false);
                gameObject.AddComponent<Level5>();
                break;
            case 6:
                gameObject.AddComponent<Level6>();
                break;
            case 7:
                gameObject.AddComponent<Level7>();
                break;
            case 8:
                gameObject.AddComponent<Level8>();
                break;
            case 9:
                gameObject.AddComponent<Level9>();
                break;
            case 10:
                gameObject.AddComponent<Level10>();
                break;
            default:
                gameObject.AddComponent<LevelUnlimit>();
                break;
        }

        // Level 2 starts the rail destroyer tutorial with 10, later levels with 5, unless the pref
        // is non-zero.
        if (GameMoney.GetInstance().level > 1 && PlayerPrefs.GetInt("TutorialRailDestroyer", 0) == 0) {
            TutorialRailDestroyer tutorialRailDestroyer = gameObject.AddComponent<TutorialRailDestroyer>();
            tutorialRailDestroyer.Init(GameMoney.GetInstance().level == 2 ? 10 : 5);
        }
    }

    public void UpdateGoalAndYearView() {
        GameObject textGoal = GameObject.Find("TextGoal");
        if (textGoal != null)
            textGoal.GetComponent<GameGoalView>().UpdateGoalText();
        GameObject textYear = GameObject.Find("TextYear");
        if (textYear != null)
            textYear.GetComponent<GameTimeView>().SetActualYearView();
    }

    void OnApplicationQuit() {
        // Lowers the stored countdown (default 7200 s) by seconds played, adding back
        // GamePause.timeForRate; 7200, 600 s played and 100 give 6700.
        PlayerPrefs.SetInt("Rate2Time",
            PlayerPrefs.GetInt("Rate2Time", 2 * 3600) - (int)Time.time + GamePause.timeForRate);
        // Saves the level only when GameMoney reports a goal; money is saved in every case.
        if (GameMoney.GetInstance().hasGoal())
            LevelSerializer.Serialize(this);
        GameMoney.SaveFile();
    }
    
    public bool ShouldBuildCity() {
        // Cities stop at peach. If years_between_cities were 20 with 3 cities, 1845 gives 2.25 > 2
        // and returns true, while 1835 gives 1.75 and returns false.
        return ListOfCities.maxExistingCity < LocomotiveScript.ColorOfTrain.peach &&
            (GameMoney.GetInstance().GetYear() - 1800.0f) / GameMoney.years_between_cities >
            (int)ListOfCities.maxExistingCity - 1;
    }

    private int GetNumPrefabLoco() {
        int year = GameMoney.GetInstance().GetYear();
        // Integer Random.Range excludes its maximum, so the results are 0 before 1860, then 0–1,
        // 1–2, 2, 2–3, 3, and 3–4 from 1990 on.
        if (year < 1820)
            return 0;
        if (year < 1840)
            return Random.Range(0, 1);
        if (year < 1860)
            return Random.Range(0, 2);
        if (year < 1900)
            return Random.Range(1,3);
        if (year < 1920)
            return Random.Range(2, 3);
        if (year < 1940)
            return Random.Range(2, 4);
        if (year < 1990)
            return Random.Range(3, 4);
        return Random.Range(3, 5);
    }

    public bool AppendTrain(LocomotiveScript.ColorOfTrain colorOfCity, LocomotiveScript.ColorOfTrain colorOfTrain, int count_of_carriages) {
        return AppendTrain(colorOfCity, colorOfTrain, count_of_carriages, GetNumPrefabLoco());
    }

    public bool AppendTrain(LocomotiveScript.ColorOfTrain colorOfCity, LocomotiveScript.ColorOfTrain colorOfTrain, int count_of_carriages, int LocomotiveType) {
        ListOfCities.CityInfo ci = ListOfCities.GetInstance().listCities[colorOfCity];
        // Allows one train per city at a time; false lets the caller queue the request.
        if (ci.blockedCity || ci.countTrains > 0)
            return false;
            
        // Color 2 spawns at (-200, 0, 100); each carriage sits a further 7.95 along z.
        pos.Set(-100 * (int)colorOfCity, 0, 100);
        GameObject go = Instantiate(colorOfTrain == LocomotiveScript.ColorOfTrain.repair ? prefabRepair : prefabLocomotives[LocomotiveType], pos, Quaternion.identity);
        LocomotiveScript locomotiveScript = go.GetComponent<LocomotiveScript>();
        locomotiveScript.st = this;
        locomotiveScript.cur_rail = ci.cityRail;
        
        // directionToExit is 1 or -1. A value of -1 gives direction 1, which starts the train at
        // the rail's radius (500 on a city rail); a value of 1 starts it at 0.
        locomotiveScript.direction_onrail = (sbyte)-ci.directionToExit;
        locomotiveScript.position_on_rail = locomotiveScript.direction_onrail == 1 ?
            ((Rail)locomotiveScript.cur_rail).radius :
            0;
        locomotiveScript.fCurSpeed = locomotiveScript.fMaxSpeed;
        locomotiveScript.curRailColor = colorOfCity;

        CarriageScript lastCarriageScript = null;
        // Append coachs
        for (int i = 1; i <= count_of_carriages; i++) {
            pos.Set(-100 * (int)colorOfCity, 0, 100 + 7.95f * i);
            go = Instantiate(prefabCarriage[carriagegetter == null ? Random.Range(0, 14) : carriagegetter.getNumCarriage()], pos, Quaternion.identity);
            CarriageScript carriageScript = go.GetComponent<CarriageScript>();
            carriageScript.enabled = false; // ne dvigat' poka
            carriageScript.st = this;
            carriageScript.locomotive = locomotiveScript;
            // Carriages trail by 7.95 each: at radius 500, carriage 1 is at 492.05 and carriage 2
            // at 484.1; in the other direction they sit at 7.95 and 15.9.
            carriageScript.position_on_rail = locomotiveScript.direction_onrail == 1 ?
                ((Rail)locomotiveScript.cur_rail).radius - 7.95f * i : 7.95f * i;
            carriageScript.direction_onrail = locomotiveScript.direction_onrail;
            carriageScript.cur_rail = ci.cityRail;
            locomotiveScript.listCarriages.Add(carriageScript);
            lastCarriageScript = carriageScript;
        }

        // Only the final carriage is flagged; with zero carriages, as for a repair train, nothing
        // is flagged.
        if (lastCarriageScript != null)
            lastCarriageScript.isLast = true;

        // A repair train keeps its prefab look; other colors get material StationsColor2[color -
        // 1].
        if (colorOfTrain != LocomotiveScript.ColorOfTrain.repair)
            locomotiveScript.SetColorOfAllTrain(colorOfTrain, StationsColor2[(int) colorOfTrain - 1]);

        // lock rail
        if (locomotiveScript.direction_onrail == 1) {
            ci.cityRail.mLockEnd = true;
            ci.outputRail.mLockBeg = true;
            locomotiveScript.blocked_rails_beg.Add(ListOfCities.GetInstance().listCities[colorOfCity].outputRail);
            locomotiveScript.blocked_rails_end.Add(ListOfCities.GetInstance().listCities[colorOfCity].cityRail);
        } else {
            ci.cityRail.mLockBeg = true;
            ci.outputRail.mLockEnd = true;
            locomotiveScript.blocked_rails_beg.Add(ListOfCities.GetInstance().listCities[colorOfCity].cityRail);
            locomotiveScript.blocked_rails_end.Add(ListOfCities.GetInstance().listCities[colorOfCity].outputRail);
        }
            
        // While the count is above zero, the check at the top rejects further spawns for this
        // city.
        ci.countTrains++;

        ListOfTrains.GetInstance().AddTrain(locomotiveScript);

        return true;

    }
    public bool UnserializeCrash(LevelSerializer.CrashInfo crashInfo) {
        pos.Set(crashInfo.x, crashInfo.y, crashInfo.z);
        
        GameObject go = Instantiate(crashPrefab, pos, Quaternion.Euler(-90, 0, 0));
        CrashInfo ci = go.GetComponent<CrashInfo>();
        ci.UnSerialize(crashInfo);
        return true;
    }
    
    public bool UnserializeTrain(LevelSerializer.LocomotiveInfo locoInfo) {
        pos.Set(locoInfo.x, locoInfo.y, locoInfo.z);
        // Prefab number 50 marks a repair train; any other number indexes prefabLocomotives.
        GameObject go = Instantiate(locoInfo.iPrefabNum == 50 ? prefabRepair : prefabLocomotives[locoInfo.iPrefabNum], pos, Quaternion.Euler(locoInfo.rx, locoInfo.ry, locoInfo.rz));
        LocomotiveScript locomotiveScript = go.GetComponent<LocomotiveScript>();
        locomotiveScript.st = this;

        CarriageScript lastCarriageScript = null;
        // Append coachs
        for (int i = 0; i < locoInfo.listCarriages.Length; i++) {
            pos.Set(locoInfo.listCarriages[i].x, locoInfo.listCarriages[i].y, locoInfo.listCarriages[i].z);
            go = Instantiate(prefabCarriage[locoInfo.listCarriages[i].iPrefabNum], pos, Quaternion.Euler(locoInfo.listCarriages[i].rx, locoInfo.listCarriages[i].ry, locoInfo.listCarriages[i].rz));
            CarriageScript carriageScript = go.GetComponent<CarriageScript>();
            carriageScript.enabled = false; // ne dvigat' poka
            carriageScript.st = this;
            carriageScript.locomotive = locomotiveScript;
            locomotiveScript.listCarriages.Add(carriageScript);
            lastCarriageScript = carriageScript;
        }

        if (lastCarriageScript != null)
            lastCarriageScript.isLast = true;

        if (locoInfo.m_curColor != LocomotiveScript.ColorOfTrain.repair)
            locomotiveScript.SetColorOfAllTrain(locoInfo.m_curColor, StationsColor2[(int)locoInfo.m_curColor - 1]);

        locomotiveScript.UnSerialize(locoInfo);
        
        ListOfTrains.GetInstance().AddTrain(locomotiveScript);

        return true;
    }
    
    /// <summary>
    /// Finds neighbours for the cell before the new rail exists, converts cell numbers to world
    /// coordinates at a fixed height, then hands the neighbours to ListOfRails.AppendRail for
    /// linking. Passing false for bOptimize skips Optimize.
    /// </summary>
    public IRailForMovement AppendRail(int ceilx, int ceilz, int rotation, bool isQuarter, bool bOptimize = true) {
        IRailForBuild prevRail1 = null;
        IRailForBuild prevRail2 = null;
        int iOurSwitch1 = 0;
        int iOurSwitch2 = 0;
        ListOfRails.GetInstance().GetNeighbours(ceilx, ceilz, rotation, isQuarter, ref prevRail1,
            ref iOurSwitch1, ref prevRail2, ref iOurSwitch2);
        
        pos.Set(Drag2.GetXFromCeilNum(ceilx), 0.08890057f, Drag2.GetZFromCeilNum(ceilz));
        GameObject go = Instantiate(isQuarter ? prefabRailQuarter : prefabRailStraight, pos, Quaternion.Euler(0, rotation, 0), RailsContainer);
        IRailForBuild newRail = go.GetComponent<Rail>();
        newRail.SetPosition(ceilx, ceilz, rotation);

        ListOfRails.GetInstance().AppendRail(newRail, ceilx, ceilz, rotation, isQuarter, ref prevRail1, ref iOurSwitch1, ref prevRail2, ref iOurSwitch2);
        
        if (bOptimize)
            ((Rail)newRail).Optimize();
        
        return (IRailForMovement)newRail;
    }

    /// <summary>
    /// Both rails are registered as blocked by the crash marker, and ListOfTrains is notified once
    /// the marker exists.
    /// </summary>
    public void AppendCrash(Vector3 pos, bool bNeedExplosion, Rail rail1, Rail rail2) {
        GameObject go = Instantiate(crashPrefab, pos, Quaternion.Euler(-90, 0, 0));
        CrashInfo ci = go.GetComponent<CrashInfo>();
        ci.AddBlockedRail(rail1);
        ci.AddBlockedRail(rail2);

        if (bNeedExplosion)
            AppendOnlyExplosion(pos);
            
        ListOfTrains.GetInstance().OnTrainCrashed(ci);
    }

    public void AppendOnlyExplosion(Vector3 pos) {
        GameObject go = Instantiate(crashExplosion, pos, Quaternion.Euler(-90, 0, 0));
        SoundManager.PlayGameCrash();
    }

    /// <summary>
    /// Any existing city whose finish point lies within 2 cells by Euclidean distance counts as
    /// near; for example, (3,4) and (4,5) are 1.41 apart.
    /// </summary>
    private bool IsNearCities(ref Vector2Int finishPoint) {
        foreach(KeyValuePair<LocomotiveScript.ColorOfTrain, ListOfCities.CityInfo> kvp in ListOfCities.GetInstance().listCities)
            if (Vector2Int.Distance(finishPoint, kvp.Value.finishPoint) <= 2)
                return true;
        return false;
    }

    private void AppendHouseForCity(ref ListOfCities.CityInfo ci, Material texture) {
        // Offsets depend on layout: a quarter at 225 moves x by +10 and any other quarter by -14.
        // Straight left rails at 315 move by (+15, z -5), other left rails by (-1, z -14), right
        // rails at 315 by +11, and other right rails by -16.
        pos.Set(Drag2.GetXFromCeilNum(ci.ceilx), 2.2f, Drag2.GetZFromCeilNum(ci.ceilz));
        if (ci.isQuarter)
            pos.x += ci.rotation == 225
                ? 10
                : -14;
        else {
            pos.z += ci.bLeft ? ci.rotation == 315 ? -5 : -14 : 0;
            pos.x += ci.rotation == 315
                ? ci.bLeft ? 15 : 11
                : ci.bLeft ? -1 : -16;
        }

        GameObject go = Instantiate(prefabHouse[Random.Range(0,3)], pos, Quaternion.identity);
        ci.station = go.GetComponent<Station>();

        // Only renderers named Col1… directly under children named Station… take the city color.
        foreach (Transform child in ci.station.transform)
            if (child.name.StartsWith("Station"))
                foreach (Transform child2 in child.transform)
                    if (child2.name.StartsWith("Col1"))
                        child2.GetComponent<Renderer>().material = texture;

        // Runs after the house is placed, because SetRotation reads the station's world position.
        ci.station.SetRotation();
    }

    public void AppendNewCity() {
        if (ListOfCities.maxExistingCity >= LocomotiveScript.ColorOfTrain.peach)
            return;

        bool bLeft, bIsQuarter;
        int bRotation, ceilx, ceilz;
        Vector2Int finishPoint;
        // Draws random layouts until the finish point is more than 2 cells from every city.
        do {
            bLeft = Random.Range(0, 2) == 0;
            bIsQuarter = Random.Range(0, 2) == 0;
            bRotation = Random.Range(0, 2) == 0 ? 45 : bIsQuarter ? 225 : 315;
            // The z cell is 7 for a left quarter, 8 for a left straight rail and 1 for any right
            // rail.
            ceilz = bLeft ? bIsQuarter ? 7 : 8 : 1;
            // Left straight rails at 45 get odd cells 3–11, other straight rails 1–11 or 2–12,
            // quarters at 45 get even cells 2–12, and quarters at 225 get 0–10.
            ceilx = Random.Range(!bIsQuarter && bRotation == 45 && bLeft ? 1 : 0, 6);
            ceilx *= 2;
            if (bIsQuarter)
                ceilx += bRotation == 45 ? 2 : 0;
            else
                ceilx += bLeft ? 1 : 2;
            finishPoint = ListOfCities.CityInfo.CalcFinishPoint(bLeft, bIsQuarter, bRotation, ceilx, ceilz);
        } while (IsNearCities(ref finishPoint));

        AppendNewCity(bLeft, bIsQuarter, bRotation, ceilx, ceilz);
    }

    public void AppendNewCity(bool bLeft, bool bIsQuarter, int bRotation, int ceilx, int ceilz) {
        if (ListOfCities.maxExistingCity >= LocomotiveScript.ColorOfTrain.peach)
            return;

        // If two rails already occupy the city's spot, the first one without blocked trains is
        // destroyed; if both hold trains, no city is created and the count stays unchanged.
        ListOfRails.TwoNeighbors tn = ListOfRails.GetInstance().GetTwoNeightboursForCity(ceilx, ceilz, bRotation, bIsQuarter);
        if (tn != null) {
            if (((Rail)tn.rail1).m_iCountBlockedTrains <= 0) {
                railDestroyer.ExternalDestroyRail((Rail)tn.rail1);
            } else if (((Rail)tn.rail2).m_iCountBlockedTrains <= 0) {
                railDestroyer.ExternalDestroyRail((Rail)tn.rail2);
            } else {
                return;
            }
        }

        // The new city takes the next color after the current highest.
        ListOfCities.maxExistingCity++;

        ListOfCities.CityInfo ci = new ListOfCities.CityInfo
        {
            clr = ListOfCities.maxExistingCity,
            bLeft = bLeft,
            isQuarter = bIsQuarter,
            rotation = bRotation,
            ceilx = ceilx,
            ceilz = ceilz,
            finishPoint = ListOfCities.CityInfo.CalcFinishPoint(bLeft, bIsQuarter, bRotation, ceilx, ceilz)
        };
        
        AppendHouseForCity(ref ci, StationsColor2[(int)ci.clr-1]);
        
        // Append city forward rail (prepare to simulate trains)
        ci.cityRail = (Rail)AppendRail(100 + (int)ListOfCities.maxExistingCity, ci.bLeft ? 100 : -100, 45, false);
        ci.cityRail.radius = 500;
        ci.cityRail.gameObject.SetActive(false);
        ci.cityRail.cl = ListOfCities.maxExistingCity;
        
        // append output stations rail & mount it to back rail
        ci.outputRail = (Rail)AppendRail(ci.ceilx, ci.ceilz, ci.rotation, ci.isQuarter);
        ci.outputRail.cl = ListOfCities.maxExistingCity;

        // Cases that join the output's begin to the city's end set directionToExit to -1; cases
        // that join the output's end to the city's begin set it to 1.
        if (ci.bLeft) {
            if (ci.isQuarter) {
                if (ci.rotation == 225) {
                    ci.outputRail.AppendBegRail(ci.cityRail);
                    ci.cityRail.AppendEndRail(ci.outputRail);
                    ci.directionToExit = -1;
                } else {
                    ci.outputRail.AppendEndRail(ci.cityRail);
                    ci.cityRail.AppendBegRail(ci.outputRail);
                    ci.directionToExit = 1;
                }
            } else {
                ci.outputRail.AppendBegRail(ci.cityRail);
                ci.cityRail.AppendEndRail(ci.outputRail);
                ci.directionToExit = -1;
            }
        } else {
            if (ci.isQuarter) {
                if (ci.rotation == 225) {
                    ci.outputRail.AppendEndRail(ci.cityRail);
                    ci.cityRail.AppendBegRail(ci.outputRail);
                    ci.directionToExit = 1;
                } else {
                    ci.outputRail.AppendBegRail(ci.cityRail);
                    ci.cityRail.AppendEndRail(ci.outputRail);
                    ci.directionToExit = -1;
                }
            } else {
                ci.outputRail.AppendEndRail(ci.cityRail);
                ci.cityRail.AppendBegRail(ci.outputRail);
                ci.directionToExit = 1;
            }
        }
        
        // Registered only after both rails are linked, keyed by the city color.
        ListOfCities.GetInstance().listCities[ListOfCities.maxExistingCity] = ci;
    }

    public bool bHasSave;

    // trains needed for sad people in K cities
    public static int[] listOfBisyTrains = new int[7];
    /// <summary>
    /// Total across all cities, so Update skips its scan when the total is zero.
    /// </summary>
    public static int iCountBisyTrains = 0;
        
    public static void ClearBisyTrains() {
        // Slots 0 to peach are cleared; Update reads slots 1 to peach.
        for (int z = 0; z <= (int)LocomotiveScript.ColorOfTrain.peach; z++)
            listOfBisyTrains[z] = 0;
        iCountBisyTrains = 0;
    }

    public void AddTaskToSpawnTrain() {
        // The +1 makes maxExistingCity itself reachable, since the integer maximum is exclusive.
        int colorOfCity = Random.Range(1, (int)ListOfCities.maxExistingCity + 1);
        AddTaskToSpawnTrain((LocomotiveScript.ColorOfTrain)colorOfCity,
            GetRandomColorTrain(colorOfCity));
    }

    public void AddTaskToSpawnTrain(LocomotiveScript.ColorOfTrain colorOfCity,
        LocomotiveScript.ColorOfTrain colorOfTrain) {
        // Asks for 1 or 2 carriages; on refusal the request is queued and the station starts
        // counting. The start sound plays in both cases.
        if (!AppendTrain(colorOfCity, colorOfTrain, Random.Range(1, 3)))
        {
            listOfBisyTrains[(int)colorOfCity] += 1;
            iCountBisyTrains += 1;

            ListOfCities.GetInstance().listCities[colorOfCity].station.appendBisyTrain();
        }
        SoundManager.PlayGameStartTrain();
    }

    /// <summary>
    /// Draws up to three times to avoid the source city, but can still return it; with one city it
    /// always does.
    /// </summary>
    private LocomotiveScript.ColorOfTrain GetRandomColorTrain(int colorOfCity) {
        int city = Random.Range(1, (int)ListOfCities.maxExistingCity + 1);
        if (city == colorOfCity)
            city = Random.Range(1, (int)ListOfCities.maxExistingCity + 1);
        if (city == colorOfCity)
            city = Random.Range(1, (int)ListOfCities.maxExistingCity + 1);
        return (LocomotiveScript.ColorOfTrain) city;
    }

    // try to append more trains
    void Update() {
        if (iCountBisyTrains > 0)
            for (int i = 1; i <= (int)LocomotiveScript.ColorOfTrain.peach; i++) {
                // Each free city with queued trains spawns at most one train per frame, then
                // lowers its station counter and both queue counts.
                if (listOfBisyTrains[i] > 0 && !ListOfCities.GetInstance().CityIsBisy((LocomotiveScript.ColorOfTrain)i))
                {
                    AppendTrain((LocomotiveScript.ColorOfTrain)i,
                        GetRandomColorTrain(i), Random.Range(1, 3));

                    ListOfCities.GetInstance().listCities[(LocomotiveScript.ColorOfTrain)i].station.removeBisyTrain();
                    
                    listOfBisyTrains[i] -= 1;
                    iCountBisyTrains -= 1;
                }
            }
    }

    public void SpawnRepair(LocomotiveScript.ColorOfTrain outputCity) {
        // Zero carriages, so the repair train is a lone locomotive from prefabRepair.
        AppendTrain(outputCity, LocomotiveScript.ColorOfTrain.repair, 0);
    }
}
