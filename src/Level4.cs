/*
 * Runs a level that starts with two cities on a new game and checks each in-game year whether to
 * add another. Once the Blue city is built, the level ends: five seconds later OnGoal asks the
 * camera script to move to the next level. Update spawns trains 30 to 70 seconds apart through
 * startup's shared timer.
 */
using UnityEngine;

public class Level4 : MonoBehaviour
{
    public float minTime = 30.0f;
    public float maxTime = 70.0f;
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
            GameMoney.GetInstance().SetGoal(-1, -1, 2020, 0, 2020);
        }
        st.UpdateGoalAndYearView();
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
            // This is checked right after a city is added, so only the call that adds Blue
            // schedules OnGoal; the rescheduling check above has already run, which means one more
            // AppendCity call is still queued.
            if (ListOfCities.maxExistingCity == LocomotiveScript.ColorOfTrain.Blue)
            {
                Invoke("OnGoal", 5.0f);
            }
        }
    }

    private void OnGoal()
    {
        GameObject.Find("Main Camera").GetComponent<MainCameraScript>().ToNextLevel(true);
    }
}
