using UnityEngine;

/// <summary>
/// Levels from 5 on: on a fresh start the level founds its first cities and sets its goal; a train
/// comes every minTime to maxTime seconds, and where the level grows a city is founded on the
/// yearly rhythm until the sixth (peach).
/// </summary>
public abstract class LevelGrowing : MonoBehaviour
{
    public float minTime;
    public float maxTime;
    protected startup st;
    private readonly int countStartCities;
    private readonly bool bGrows;

    protected LevelGrowing(int countStartCities, bool bGrows, float minTime, float maxTime)
    {
        this.countStartCities = countStartCities;
        this.bGrows = bGrows;
        this.minTime = minTime;
        this.maxTime = maxTime;
    }

    protected abstract void SetGoal();

    protected virtual void Start()
    {
        st = gameObject.GetComponent<startup>();
        if (!st.bHasSave)
        {
            for (int i = 0; i < countStartCities; i++)
                st.AppendNewCity();
            GameMoney.GetInstance().SetInitYear(1800);
            SetGoal();
        }
        st.UpdateGoalAndYearView();
        if (bGrows && ListOfCities.maxExistingCity < LocomotiveScript.ColorOfTrain.peach)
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
        if (ListOfCities.maxExistingCity < LocomotiveScript.ColorOfTrain.peach)
            Invoke("AppendCity", GameMoney.seconds_by_year);

        if (st.ShouldBuildCity())
            st.AppendNewCity();
    }
}
