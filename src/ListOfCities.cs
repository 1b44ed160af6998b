/*
 * Holds one shared registry of cities keyed by train colour, built lazily by GetInstance and
 * dropped by Clear. GetListCities turns the registry into serializer records in colour order.
 * CityIsBisy reports whether a city can't take part right now, from its blocked flag and train
 * count.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListOfCities
{
    public class CityInfo
    {
        public int ceilx;
        public int ceilz;
        public int rotation;
        public bool isQuarter;
        public LocomotiveScript.ColorOfTrain clr;
        public bool bLeft;
        public Vector2Int finishPoint;
        public Rail cityRail;
        public Rail outputRail;
        public sbyte directionToExit;
        public bool blockedCity;
        public byte countTrains;
        public Station station;

        //------------------------------------------------------------------
        public static Vector2Int CalcFinishPoint(bool bLeft, bool isQuarter, int rotation, int ceilx, int ceilz)
        {
            Vector2Int res;
            // The result depends only on side, quarter flag, rotation and cell; for example, left,
            // quarter, rotation 225 at (5,5) gives (6,4), while right and not quarter returns the
            // city's own cell (5,5).
            if (bLeft)
            {
                if (isQuarter)
                    res = new Vector2Int(ceilx + ((rotation == 225) ? 1 : -1), ceilz - 1);
                else
                    res = new Vector2Int(ceilx + ((rotation == 315) ? 1 : -1), ceilz - 1);
            }
            else
            {
                if (isQuarter)
                    res = new Vector2Int(ceilx + ((rotation == 225) ? 1 : -1), ceilz + 1);
                else
                    res = new Vector2Int(ceilx, ceilz);
            }
            return res;
        }
    }

    public Dictionary<LocomotiveScript.ColorOfTrain, CityInfo> listCities = new Dictionary<LocomotiveScript.ColorOfTrain, CityInfo>();
    /// <summary>
    /// Static, so it outlives a replaced instance until Clear resets it.
    /// </summary>
    public static LocomotiveScript.ColorOfTrain maxExistingCity = 0;


    //------------------------------------------------------------------
    public ListOfCities()
    {

    }

    private static ListOfCities instance = null;
    //------------------------------------------------------------------
    public static ListOfCities GetInstance()
    {
        if (instance == null)
        {
            instance = new ListOfCities();
        }
        return instance;
    }

    //------------------------------------------------------------------
    public static void Clear()
    {
        // The next GetInstance call then builds a fresh, empty registry.
        instance = null;
        maxExistingCity = 0;
    }

    //------------------------------------------------------------------
    public void GetListCities(ref List<LevelSerializer.CityInfo> cityInfo)
    {
        CityInfo ci;

        // The walk relies on the enum order from Red up to LightBlue.
        for (LocomotiveScript.ColorOfTrain cl = LocomotiveScript.ColorOfTrain.Red; cl <= LocomotiveScript.ColorOfTrain.LightBlue; ++cl)
        {
            if (!listCities.TryGetValue(cl, out ci))
            {
                // The first colour with no city ends the export, so cities with later colours
                // after a gap are not written.
                break;
            }
            else
            {
                cityInfo.Add(new LevelSerializer.CityInfo(ci.bLeft, ci.isQuarter, ci.rotation, ci.ceilx, ci.ceilz, ci.blockedCity, ci.countTrains));
            }
        }

    }

    public bool CityIsBisy(LocomotiveScript.ColorOfTrain colorOfCity)
    {
        // A colour with no city yet counts as busy: nothing can be sent from it.
        if (!listCities.TryGetValue(colorOfCity, out var city)) return true;
        // Any train still counted at the city makes it busy, even if it is not blocked.
        if (city.blockedCity || city.countTrains > 0) return true;
        return false;
    }
}
