/*
 * Starts a level that, on a new game, adds a TutorialAngar component initialised with 3.0, places
 * four cities, and sets start year 1800 and a goal. It has no yearly city loop, so it adds no
 * cities after Start. Update spawns trains 30 to 70 seconds apart.
 */
using UnityEngine;

public class Level6 : MonoBehaviour
{
    startup st;
    public float minTime = 30.0f;
    public float maxTime = 70.0f;
    // Start is called before the first frame update
    void Start()
    {
        st = gameObject.GetComponent<startup>();
        if (!st.bHasSave)
        {
            TutorialAngar tutorialAngar = gameObject.AddComponent<TutorialAngar>();
            tutorialAngar.Init(3.0f);
            st.AppendNewCity();
            st.AppendNewCity();
            st.AppendNewCity();
            st.AppendNewCity();
            GameMoney.GetInstance().SetInitYear(1800);
            GameMoney.GetInstance().SetGoal(-1, 30, -1, 0, 2020);
        }
        st.UpdateGoalAndYearView();
    }
    
    private void Update()
    {
        if (Time.time > st.whenNextTrain)
        {
            st.whenNextTrain = Time.time + Random.Range(minTime, maxTime);
            st.AddTaskToSpawnTrain();
        }
    }
}
