/*
 * Runs a scripted level that dims the screen with an overlay texture, cuts circular holes in it to
 * point at buttons during a short tutorial, and adds cities as in-game years pass. On a new game
 * (no save) Start builds the overlay, places two cities and a fixed set of rails, and sets
 * starting money, year and goal. ClickNext moves through the tutorial steps and stamps the holes
 * with DrawCircle and ClearAll. AppendCity schedules itself once per in-game year, and Update
 * schedules trains through the whenNextTrain value kept on the shared startup component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Lean.Localization;

public class Level2 : MonoBehaviour
{
    public float minTime = 30.0f;
    public float maxTime = 100.0f;
    startup st;
    private GameObject tutorialPanel;
    private Text tutorialText;
    private Color[] colors;
    private Color[] colorsClear;
    private Texture2D texture;
    private MainCameraScript mainCamera;
    private GameObject imgHenry;
    private int diameter;
    private int curStep = 0;
    private System.Collections.Generic.List<Vector3> drawedPoint = new System.Collections.Generic.List<Vector3>();
    
    
    private void Start()
    {
        st = gameObject.GetComponent<startup>();
        if (!st.bHasSave)
        {
            // The hole size follows the screen width; for example, a width of 1920 gives a
            // diameter of 192, so each stamp array holds 36864 pixels.
            diameter = Screen.width / 10;
            colors = new Color[diameter * diameter];
            colorsClear= new Color[diameter * diameter];
            texture = new Texture2D(Screen.width, Screen.height);
            for (int i = 0; i < diameter; i++)
            {
                for(int j = 0; j < diameter; j++)
                {
                    // A pixel within diameter/2 of the block centre is transparent, and every
                    // other pixel is dark at 0.8 alpha; with a diameter of 192, corner (0,0) lies
                    // about 136 from centre 96, so it is dark.
                    colors[i * diameter + j] = Mathf.Sqrt((i - diameter / 2) * (i - diameter / 2) + (j - diameter / 2) * (j - diameter / 2)) <= diameter / 2 ? UnityEngine.Color.clear : new Color(0,0,0, 0.8f);
                    // colors[0] is a corner pixel, which is always dark and is written on the
                    // first pass before this read, so "clearing" a hole restores the dark overlay
                    // rather than making it transparent.
                    colorsClear[i * diameter + j] = colors[0];
                }
            }
            // Fills the whole screen-sized texture with the dark colour, so the overlay starts
            // fully dimmed with no holes.
            for (int i = 0; i < Screen.width; i++)
            {
                for (int j = 0; j < Screen.height; j++)
                {
                    texture.SetPixel(i, j, colors[0]);
                }
            }

            mainCamera = GameObject.Find("Main Camera").GetComponent<MainCameraScript>();
            tutorialPanel = GameObject.Find("Canvas").transform.Find("TutorialPanel").gameObject;
            // The dialog prefab starts at x = 600 and slides to -200 when step 0 runs.
            imgHenry = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogTutorial"), tutorialPanel.transform);
            imgHenry.GetComponent<RectTransform>().anchoredPosition = new Vector2(600.0f, 0.0f);
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            entry.callback.AddListener((data) => ClickNext());
            // Each pointer press on the panel advances the tutorial by one step.
            tutorialPanel.GetComponent<EventTrigger>().triggers.Add(entry);
            tutorialPanel.GetComponent<RawImage>().material.mainTexture = texture;
            tutorialText = tutorialPanel.transform.Find("PanelTutorialDialog/TextTutorial").GetComponent<Text>();

            // The first step runs after 3 seconds of scaled time; later steps run on clicks.
            Invoke("ClickNext", 3.0f);

            st.AppendNewCity(true, false, 315, 3, 8);
            st.AppendNewCity(true, false, 315, 7, 8);
            
            st.AppendRail(7, 6, 225, true);
            st.AppendRail(4, 7, 315, false);
            st.AppendRail(5, 6, 315, false);
            st.AppendRail(8, 5, 225, true);
            st.AppendRail(8, 5, 315, true);
            st.AppendRail(6, 5, 315, false);
            st.AppendRail(8, 7, 315, false);
            st.AppendRail(7, 6, 315, true);
        
            GameMoney.GetInstance().SetInitMoney(100);
            GameMoney.GetInstance().SetInitYear(1800);
            GameMoney.GetInstance().SetGoal(20, -1, -1, 0, 2020);
        }
        // Runs for saved games too, so the yearly city check starts after one in-game year in both
        // cases.
        Invoke("AppendCity", GameMoney.seconds_by_year);
        st.UpdateGoalAndYearView();
    }

    private void ClickNext()
    {
        if (curStep == 0)
        {
            // Pausing with timeScale 0 is why the tween below uses SetUpdate(true): the tween runs
            // on unscaled time and still animates.
            Time.timeScale = 0.0f;
            tutorialPanel.SetActive(true);
            imgHenry.GetComponent<RectTransform>().DOAnchorPosX(-200.0f, 1.0f).SetUpdate(true).SetEase(Ease.InOutBack);
            tutorialText.text = LeanLocalization.GetTranslationText("Level2.tut" + curStep);
            // The hole is centred 34 units below the button's rect centre, converted to world
            // space, and used as pixel coordinates in the texture.
            DrawCircle(GameObject.Find("ButtonCallTrain").transform.TransformPoint(GameObject.Find("ButtonCallTrain").GetComponent<RectTransform>().rect.center.x, GameObject.Find("ButtonCallTrain").GetComponent<RectTransform>().rect.center.y - 34, 0.0f));
            // SetPixels only changes the texture's CPU copy; Apply uploads it, and without it the
            // hole would not appear.
            texture.Apply();
            curStep++;
        }
        else if (curStep == 1)
        {
            tutorialText.text = LeanLocalization.GetTranslationText("Level2.tut" + curStep);
            curStep++;
        }
        else if (curStep == 2)
        {
            // Refills the earlier hole before a new one is stamped, so only the second button
            // stays highlighted.
            ClearAll();
            DrawCircle(GameObject.Find("ButtonIncreaseSpeed").transform.TransformPoint(GameObject.Find("ButtonIncreaseSpeed").GetComponent<RectTransform>().rect.center.x, GameObject.Find("ButtonIncreaseSpeed").GetComponent<RectTransform>().rect.center.y - 34, 0.0f));
            tutorialText.text = LeanLocalization.GetTranslationText("Level2.tut" + curStep);
            texture.Apply();
            curStep++;
        }
        else
        {
            // Restores the speed stored on the camera instead of 1, which keeps the player's
            // chosen game speed.
            Time.timeScale = mainCamera.currentTimeScale;
            tutorialPanel.SetActive(false);
            Destroy(imgHenry);
        }
    }

    /// <summary>
    /// Turns a centre point into the block's bottom-left corner and clamps it so the whole block
    /// fits in the texture; on a 1920-wide screen with diameter 192, x = 50 becomes -46 and is
    /// clamped to 0. The corner is recorded for ClearAll, and the caller must call Apply.
    /// </summary>
    private void DrawCircle(Vector3 d)
    {
        d.x -= diameter / 2;
        d.y -= diameter / 2;
        if (d.x < 0.0f)
            d.x = 0.0f;
        if (d.x > Screen.width - diameter)
            d.x = Screen.width - diameter;
        if (d.y < 0.0f)
            d.y = 0.0f;
        if (d.y > Screen.height - diameter)
            d.y = Screen.height - diameter;
        texture.SetPixels((int)d.x, (int)d.y, diameter, diameter, colors);
        drawedPoint.Add(d);
    }

    /// <summary>
    /// Overwrites every recorded block with the dark colour and forgets the blocks; the caller must
    /// call Apply for the change to show.
    /// </summary>
    private void ClearAll()
    {
        foreach(Vector3 d in drawedPoint)
            texture.SetPixels((int)d.x, (int)d.y, diameter, diameter, colorsClear);
        drawedPoint.Clear();
    }

    private void Update()
    {
        // Time.time is scaled time, so the wait before each train grows with pauses and speed
        // changes; each new wait is uniform between minTime and maxTime.
        if (Time.time > st.whenNextTrain)
        {
            st.whenNextTrain = Time.time + Random.Range(minTime, maxTime);
            st.AddTaskToSpawnTrain();
        }
    }

    private void AppendCity()
    {
        // The call is rescheduled before any city is added, and this stays in effect only while
        // the highest city colour is below Blue.
        if (ListOfCities.maxExistingCity < LocomotiveScript.ColorOfTrain.Blue)
            Invoke("AppendCity", GameMoney.seconds_by_year);
        // Each city depends on its colour not existing yet and on the year passing a threshold:
        // Red after 1840, Purple after 1880, Pink after 1920 and Blue after 1960.
        if (ListOfCities.maxExistingCity < LocomotiveScript.ColorOfTrain.Red && GameMoney.GetInstance().GetYear() > 1840)
            st.AppendNewCity(false, false, 315, 10, 1);

        if (ListOfCities.maxExistingCity < LocomotiveScript.ColorOfTrain.Purple && GameMoney.GetInstance().GetYear() > 1880)
            st.AppendNewCity(false, false, 45, 2, 1);

        if (ListOfCities.maxExistingCity < LocomotiveScript.ColorOfTrain.Pink && GameMoney.GetInstance().GetYear() > 1920)
            st.AppendNewCity(true, true, 225, 10, 7);

        if (ListOfCities.maxExistingCity < LocomotiveScript.ColorOfTrain.Blue && GameMoney.GetInstance().GetYear() > 1960)
            st.AppendNewCity(false, true, 225, 4, 1);
    }
}
