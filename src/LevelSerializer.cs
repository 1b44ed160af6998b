/*
 * Saves a running level as JSON in the app's persistent data folder and restores it. Serialize
 * collects rails, active switches, cities, crashes and trains from the ListOfRails, ListOfCities
 * and ListOfTrains singletons into one Serial object. It also stores the busy-train counts and the
 * time left until the next train. UnSerialize reads that file once and deletes it. It then
 * rebuilds the level through the startup component in this order: cities, rails, switch states,
 * crashes, trains, busy-train counts and the train timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class LevelSerializer
{
    [System.Serializable]
    public class RailInfo
    {
        public int ceilx;
        public int ceilz;
        public int rotation;
        public bool isQuarter;
        public RailInfo(int ceilx, int ceilz, int rotation, bool isQuarter)
        {
            this.ceilx = ceilx;
            this.ceilz = ceilz;
            this.rotation = rotation;
            this.isQuarter = isQuarter;
        }
    }
    [System.Serializable]
    public class CityInfo
    {
        public bool bLeft;
        public bool bIsQuarter;
        public int bRotation;
        public int ceilx;
        public int ceilz;

        public bool blocked;
        public byte countTrains;

        public CityInfo(bool bLeft, bool bIsQuarter, int bRotation, int ceilx, int ceilz, bool blocked, byte countTrains)
        {
            this.bLeft = bLeft;
            this.bIsQuarter = bIsQuarter;
            this.bRotation = bRotation;
            this.ceilx = ceilx;
            this.ceilz = ceilz;

            this.blocked = blocked;
            this.countTrains = countTrains;
        }
    }
    [System.Serializable]
    public class CrashInfo
    {
        public float x;
        public float y;
        public float z;

        public int[] blocked_rails_remove;
    }
    [System.Serializable]
    public class ActiveSwitchInfo
    {
        public int iIndex;
        public bool bQuarter;
        public bool bBeg;
    }
    [System.Serializable]
    public class CarriageInfo
    {
        public int iPrefabNum;

        public float prev_distance_locomotive;
        public float position_on_rail;
        public int cur_rail;
        public float length_of_end_point;

        public sbyte direction_onrail = 1;

        public float x;
        public float y;
        public float z;

        public float rx;
        public float ry;
        public float rz;
       
    }
    [System.Serializable]
    public class LocomotiveInfo
    {
        public float fCurSpeed;
        public float fMaxSpeed;
        public float fForce;

        public int iPrefabNum;
        public float full_distance;
        public float position_on_rail;
        public int cur_rail;
        public CarriageInfo[] listCarriages;
        public int[] blocked_rails_beg;
        public int[] blocked_rails_end;
        public int[] blocked_rails_remove;
        public float length_of_end_point;
       
        public LocomotiveScript.ColorOfTrain m_curColor;

        public LocomotiveScript.ColorOfTrain curRailColor;

        public sbyte direction_onrail = 1;
        public sbyte direction = 1;

        public float x;
        public float y;
        public float z;

        public float rx;
        public float ry;
        public float rz;

        

    }

    [System.Serializable]
    public class Serial
    {
        /// <summary>
        /// Root object written to the save file. The constructor creates every list so that each
        /// one is non-null before Serialize passes it by ref.
        /// </summary>
        public List<RailInfo> railInfo;
        public List<ActiveSwitchInfo> activeSwitchInfo;
        public List<CityInfo> cityInfo;
        public List<CrashInfo> crashInfo;
        public List<LocomotiveInfo> locoInfo;

        public int[] listOfBisyTrains;
		public float whenNextTrain;

        public Serial()
        {
            railInfo = new List<RailInfo>();
            activeSwitchInfo = new List<ActiveSwitchInfo>();
            cityInfo = new List<CityInfo>();
            crashInfo = new List<CrashInfo>();
            locoInfo = new List<LocomotiveInfo>();
        }
    }

    /// <summary>
    /// This one save path is shared by Serialize, UnSerialize, RemoveLevelSave and isExist, so only
    /// one level save exists at a time. WriteAllText replaces the file on each save.
    /// </summary>
    static string destination = Path.Combine(Application.persistentDataPath, "save_level.dat");

    public static void Serialize(startup st)
    {
        // Nothing is written while no goal is set, so an earlier save file stays as it was.
        if (!GameMoney.GetInstance().hasGoal()) return;


        Serial serial = new Serial();

        ListOfRails.GetInstance().GetListRails(ref serial.railInfo);
        ListOfRails.GetInstance().GetListActiveSwitch(ref serial.activeSwitchInfo);
        ListOfCities.GetInstance().GetListCities(ref serial.cityInfo);
        ListOfTrains.GetInstance().GetListCrashes(ref serial.crashInfo);
        ListOfTrains.GetInstance().GetListTrains(ref serial.locoInfo);

        serial.listOfBisyTrains = startup.listOfBisyTrains;

		// Stored as seconds remaining rather than as an absolute time. For example, a next train
		// at 130 with Time.time at 100 saves 30.
		serial.whenNextTrain = st.whenNextTrain - Time.time;


        File.WriteAllText(destination, JsonUtility.ToJson(serial));
    }

    public static void RemoveLevelSave()
    {
        File.Delete(destination);
    }

    public static bool UnSerialize(startup st)
    {
        if (!File.Exists(destination)) return false;
       

        Serial serial;
        try
        {
            // JsonUtility.FromJson throws ArgumentException on malformed JSON; that case joins the
            // same null check as an empty save.
            serial = JsonUtility.FromJson<Serial>(File.ReadAllText(destination));
        }
        catch (System.ArgumentException)
        {
            serial = null;
        }
        // The file is deleted whether or not parsing succeeded, so a save can be loaded only once.
        File.Delete(destination);

        // A save without cities counts as no save: the caller gets false and nothing has been
        // added to the scene.
        if (serial == null || serial.cityInfo == null || serial.cityInfo.Count <= 0) return false;

        foreach (CityInfo info in serial.cityInfo)
        {
            st.AppendNewCity(info.bLeft, info.bIsQuarter, info.bRotation, info.ceilx, info.ceilz);

            // The blocked state and train count are written onto the city at
            // ListOfCities.maxExistingCity straight after each AppendNewCity call.
            ListOfCities.GetInstance().listCities[ListOfCities.maxExistingCity].blockedCity = info.blocked;
            ListOfCities.GetInstance().listCities[ListOfCities.maxExistingCity].countTrains = info.countTrains;
        }


        foreach (RailInfo info in serial.railInfo)
        {
            st.AppendRail(info.ceilx, info.ceilz, info.rotation, info.isQuarter);
        }
        foreach (ActiveSwitchInfo info in serial.activeSwitchInfo)
        {
            ListOfRails.GetInstance().SetActiveSwitch(info);
        }
        foreach (CrashInfo info in serial.crashInfo)
        {
            st.UnserializeCrash(info);
        }
        foreach (LocomotiveInfo info in serial.locoInfo)
        {
            st.UnserializeTrain(info);
        }


        // An empty or absent saved array leaves the current startup.listOfBisyTrains in place. The
        // total below is recounted from whichever array is in use.
        if (serial.listOfBisyTrains != null && serial.listOfBisyTrains.Length > 0) startup.listOfBisyTrains = serial.listOfBisyTrains;

        startup.iCountBisyTrains = 0;
        // Indices 1 to 6 are cast to ColorOfTrain to find each colour's city, so the array needs
        // at least seven entries, and index 0 is never counted. For example, {0,2,0,1,0,0,0} gives
        // iCountBisyTrains 3 and passes 2 and 1 to two stations.
        for (int z = 1; z <= 6; ++z)
        {
            startup.iCountBisyTrains += startup.listOfBisyTrains[z];
            if (startup.listOfBisyTrains[z] > 0) ListOfCities.GetInstance().listCities[(LocomotiveScript.ColorOfTrain)z].station.appendBisyTrain(startup.listOfBisyTrains[z]);
        }

		// The timer is floored at half a second so that a train already due comes soon after
		// loading: a saved -2 becomes 0.5, giving Time.time + 0.5.
		if (serial.whenNextTrain < 0.5f) serial.whenNextTrain = 0.5f;
		st.whenNextTrain = Time.time + serial.whenNextTrain;

        return true;
    }

    public static bool isExist()
    {
        return File.Exists(destination);
    }
}
