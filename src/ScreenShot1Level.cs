using UnityEngine;
using Lean.Localization;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

/// <summary>
/// Sets up a fixed level layout when no save exists.
/// </summary>
public class ScreenShot1Level : MonoBehaviour
{
    startup st;

    /// <summary>
    /// Each entry packs x*100 + z*10 + type, e.g. 1181 is cell (11,8) of type 1.
    /// </summary>
    static int[] mass = new int[] { 1181, 1272, 
    
1163, 1070,
781, 872,
763, 670,
181, 272,
163, 70,
1121, 1212,
1103, 1010,
721, 812,
703, 610,
121, 212,
103, 10

};



    //check if cell at iCeilx,iCeilz on station or river
    //iType can be 0 - station, 1 - river, 2 - st or r
    public static bool IsOnstation(int iCeilx, int iCeilz, int iType)
    {
        // The packing only stays unique while z and iType are each below 10.
        int i = iCeilx * 100 + iCeilz * 10 + iType;
        foreach (int item in mass)
        {
            if (item == i) return true;
        }
        return false;
    }


    // Use this for initialization
    void Start()
    {
        st = gameObject.GetComponent<startup>();

        // Loaded saves already hold the layout; only the goal view is refreshed then.
        if (!st.bHasSave)
        {
            st.AppendNewCity(true, false, 45, 11, 8); //st
            st.AppendNewCity(true, false, 45, 7, 8); //st
            //river
            st.AppendNewCity(true, true, 225, 0, 7);
            //now plants
            st.AppendNewCity(false, false, 315, 10, 1); //st
            st.AppendNewCity(false, false, 315, 6, 1); //st
            st.AppendNewCity(false, true, 225, 0, 1);
            st.AppendRail(11, 4, 225, true);
            st.AppendRail(11, 4, 45, true);
            st.AppendRail(7, 4, 135, true);
            st.AppendRail(7, 4, 315, true);
            st.AppendRail(3, 6, 315, false);
            st.AppendRail(4, 3, 45, false);

            GameMoney.GetInstance().SetInitYear(1800);
            GameMoney.GetInstance().SetGoal(-1, -1, 2020, 0, 2021);
        }
        st.UpdateGoalAndYearView();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
