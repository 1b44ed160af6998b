/*
 * Runs a level whose cities come from startup's own placement: a new game gets two cities, start
 * year 1800 and a goal. Every year, while the highest city colour is below Blue, AppendCity asks
 * ShouldBuildCity whether to add another city. Update spawns trains 30 to 80 seconds apart.
 */
using UnityEngine;

public class Level3 : MonoBehaviour
{
    public float minTime = 30.0f;
    public float maxTime = 80.0f;
    startup st;
    
    // Start is called before the first frame update
    void Start()
    {
        st = gameObject.GetComponent<startup>();
        if (!st.bHasSave)
        {
            st.AppendNewCity();
            st.AppendNewCity();
            GameMoney.GetInstance().SetInitYear(1800);
            GameMoney.GetInstance().SetGoal(-1, 20, -1, 0, 2020);
        }
        st.UpdateGoalAndYearView();
        // A loaded game that already reached Blue never starts the yearly loop.
        if (ListOfCities.maxExistingCity < LocomotiveScript.ColorOfTrain.Blue)
            Invoke("AppendCity", GameMoney.seconds_by_year);

    }

    void Update()
    {
        if (Time.time > st.whenNextTrain)
        {
            st.whenNextTrain = Time.time + Random.Range(minTime, maxTime);
            st.AddTaskToSpawnTrain();
        }
    }

    private void AppendCity()
    {
        if (ListOfCities.maxExistingCity < LocomotiveScript.ColorOfTrain.Blue)
            Invoke("AppendCity", GameMoney.seconds_by_year);

        if (st.ShouldBuildCity())
        {
            st.AppendNewCity();
        }
    }
}
