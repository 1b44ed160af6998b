/*
 * Runs the scripted first level: it builds a fixed map with one train, then walks the player
 * through nine numbered steps. OnStartStep shows each step on a paused game under a dark
 * full-screen overlay with round holes over the items to touch. The class registers itself for
 * rail drag, build-permission and train callbacks. ClickNext resumes time, hides the panel and
 * advances curStep, then either schedules the next step after timeToNextStep seconds or, when that
 * is zero, leaves a game callback (rail dragged or built, switch clicked, train arrived, crash,
 * repair) to start it. curStep, cnt_rails, the cached light and switch objects and the list of
 * drawn holes are shared by these paths, so the steps only work in order.
 */
using UnityEngine;
using Lean.Localization;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Analytics;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelTutorial : LeanLocalizedBehaviour, IRailDragNotification, IAdditionalCheckRailsBuild, ITrainNotification
{
    startup st;
    private Button ButtonRepair;
    private ButtonScript ButtonRailQuarter;
    private ButtonScript ButtonRailStraight;
    private GameObject tutorialPanel;
    private RawImage tutorialMask;
    private Text tutorialText;
    private Transform fingerImage;
    private MainCameraScript mainCamera;
    /// <summary>
    /// Block stamped by DrawCircle: clear inside the inscribed circle and 80% opaque black outside
    /// it.
    /// </summary>
    private Color[] colors;
    /// <summary>
    /// Same-sized block filled entirely with the dark corner colour, used by ClearAll to cover a
    /// hole again.
    /// </summary>
    private Color[] colorsClear;
    /// <summary>
    /// Full-screen overlay texture shown through the tutorial panel's material; pixel changes
    /// appear only after Apply.
    /// </summary>
    private Texture2D texture;
    private GameObject imgHenry;
    /// <summary>
    /// Side of one highlight square in pixels, a tenth of the screen width, e.g. 192 on a 1920-wide
    /// screen.
    /// </summary>
    private int diameter;
    /// <summary>
    /// Traffic light and two switch objects around cell (7,6), cached in OnRailStartBuild and used
    /// in steps 5 and 6.
    /// </summary>
    private GameObject svetofor, switch_top, switch_bottom;
    /// <summary>
    /// Looping finger animation; killed before a new one replaces it or the finger is hidden.
    /// </summary>
    private Sequence seq;
    /// <summary>
    /// Lower-left corners of the squares stamped since the last ClearAll, in drawing order; the
    /// finger tweens index into it, so drawing order matters.
    /// </summary>
    private List<Vector3> drawedPoint = new List<Vector3>();

    /// <summary>
    /// The byte values 1 to 9 also build the localisation key, e.g. Step3WaitTrain gives
    /// "Tutorial3".
    /// </summary>
    enum StepsOfTutorial : byte
    {
        Step1Initial = 1,
        Step2BuildRail,
        Step3WaitTrain,
        Step4BuildAlternative,
        Step5SwitchToAnotherPath,
        Step6ReturnSwitch,
        Step7TrainHasReached,
        Step8TrainCrashedNeedRepair, 
        Step9TutorialFinished
    }

    StepsOfTutorial curStep = StepsOfTutorial.Step1Initial;
    /// <summary>
    /// Delay in seconds before the next step once the player dismisses the panel; each step sets
    /// it, and zero means a game event starts the next step instead.
    /// </summary>
    float timeToNextStep = 2f;
    /// <summary>
    /// Counter reused by steps 4 to 6: rails dragged in step 4, then counted back down as they
    /// finish building, then clicks on the light and switches.
    /// </summary>
    int cnt_rails = 0;

    void Start()
    {
        diameter = Screen.width / 10;
        colors = new Color[diameter * diameter];
        colorsClear = new Color[diameter * diameter];
        texture = new Texture2D(Screen.width, Screen.height);
        for (int x = 0; x < diameter; x++)
        {
            for (int y = 0; y < diameter; y++)
            {
                // Pixels within radius diameter/2 of the square's centre stay clear. With diameter
                // 192 the corner (0,0) lies about 136 pixels out, so for any diameter of 2 or more
                // colors[0] is the dark value.
                if (Mathf.Sqrt((x - diameter / 2) * (x - diameter / 2) + (y - diameter / 2) * (y - diameter / 2))
                    <= diameter / 2)
                {
                    colors[x * diameter + y] = Color.clear;
                }
                else
                {
                    colors[x * diameter + y] = new Color(0f, 0f, 0f, 0.8f);
                }
                colorsClear[x * diameter + y] = colors[0];
            }
        }
        // Fills the whole overlay with the dark colour, so the scene shows through only where
        // circles are stamped.
        for (int i = 0; i < Screen.width; i++)
        {
            for (int j = 0; j < Screen.height; j++)
            {
                texture.SetPixel(i, j, colors[0]);
            }
        }
            LevelSerializer.RemoveLevelSave();
        st = gameObject.GetComponent<startup>();
        mainCamera = GameObject.Find("Main Camera").GetComponent<MainCameraScript>();
        tutorialPanel = GameObject.Find("Canvas").transform.Find("TutorialPanel").gameObject;
        tutorialMask = tutorialPanel.GetComponent<RawImage>();
        imgHenry = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogTutorial"),
            tutorialPanel.transform) as GameObject;
        RectTransform imgRect = imgHenry.GetComponent<RectTransform>();
        imgRect.anchoredPosition = new Vector2(600, 0);

        // A pointer down on the panel dismisses the current step through ClickNext.
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((data) => { ClickNext(); });
        tutorialPanel.GetComponent<EventTrigger>().triggers.Add(entry);
        tutorialPanel.GetComponent<RawImage>().material.mainTexture = texture;
        tutorialText = tutorialPanel.transform.Find("PanelTutorialDialog/TextTutorial").GetComponent<Text>();
        fingerImage = tutorialPanel.transform.Find("FingerImage");

        //app drag callbacks
        ListOfRails.GetInstance().SetDragNotification(this);
        ListOfRails.GetInstance().SetAdditionalCheckRailsBuild(this);
        ListOfTrains.GetInstance().SetTrainNotification(this);
        //init tutorial start
        st.AppendNewCity(true, false, 315, 3, 8); //st
        st.AppendNewCity(true, false, 315, 7, 8); //st
        st.AppendRail(7, 6, 225, true);
        st.AppendRail(4, 7, 315, false);
        st.AppendRail(5, 6, 315, false);
        st.AppendRail(8, 5, 225, true);
        st.AppendRail(8, 5, 315, true);
        st.AppendTrain(LocomotiveScript.ColorOfTrain.Yellow, LocomotiveScript.ColorOfTrain.Red, 2, 2);
        SoundManager.PlayGameStartTrain();
        GameMoney.GetInstance().SetInitMoney(100);
        GameMoney.GetInstance().SetInitYear(1800);
        GameMoney.GetInstance().SetGoal(-1, -1, 2020, 0, 2020);

        ButtonRailQuarter = GameObject.Find("ButtonQuarter315").GetComponent<ButtonScript>();
        ButtonRailStraight = GameObject.Find("ButtonStraight315").GetComponent<ButtonScript>();
        ButtonRepair = GameObject.Find("ButtonRepair").GetComponent<Button>();
        //init all buttons disabled
        ButtonBonus bns;
        bns = GameObject.Find("ButtonCallTrain").GetComponent<ButtonBonus>();
        bns.SetEnabled(false);
        bns = GameObject.Find("ButtonIncreaseSpeed").GetComponent<ButtonBonus>();
        bns.SetEnabled(false);
        bns = GameObject.Find("ButtonDestroyRails").GetComponent<ButtonBonus>();
        bns.SetEnabled(false);
        // All rail buttons and the repair button start disabled; single buttons are switched on
        // only in the step that needs them.
        ChangeAllButtons(false);

        // Traffic lights cannot be clicked until step 5 enables the one the tutorial uses.
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Svetofor"))
        {
            go.GetComponent<Collider>().enabled = false;
        }


        st.UpdateGoalAndYearView();
        // The first step appears after timeToNextStep, which is 2 seconds at this point.
        Invoke("OnStartStep", timeToNextStep);
    }

    /// <summary>
    /// Stamps one round hole centred on screen point d. The centre is shifted to the square's
    /// lower-left corner and clamped so the whole square fits in the texture, which moves the hole
    /// inward near an edge; e.g. with diameter 192, d.x = 40 becomes 0. Callers must call
    /// texture.Apply afterwards.
    /// </summary>
    void DrawCircle(Vector3 d)
    {
        d.x -= diameter / 2;
        d.y -= diameter / 2;
        if (d.x < 0) d.x = 0;
        if (d.x > Screen.width - diameter) d.x = Screen.width - diameter;
        if (d.y < 0) d.y = 0;
        if (d.y > Screen.height - diameter) d.y = Screen.height - diameter;
        texture.SetPixels((int)d.x, (int)d.y, diameter, diameter, colors);
        drawedPoint.Add(d);
    }
    /// <summary>
    /// Covers every recorded hole with the dark block and forgets them; the texture still needs
    /// Apply.
    /// </summary>
    void ClearAll()
    {
        foreach (Vector3 v in drawedPoint)
        {
            texture.SetPixels((int)v.x, (int)v.y, diameter, diameter, colorsClear);
        }
        drawedPoint.Clear();
    }
    /// <summary>
    /// Toggles the ButtonScript on every object tagged RailButton together with the repair button's
    /// interactability.
    /// </summary>
    void ChangeAllButtons(bool bStatus)
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("RailButton"))
        {
            go.GetComponent<ButtonScript>().enabled = bStatus;
        }
        ButtonRepair.interactable = bStatus;
    }

    /// <summary>
    /// Shows the panel for curStep. Time is stopped while the panel is visible, so the tweens here
    /// use SetUpdate(true) to keep running; ClickNext restores time.
    /// </summary>
    void OnStartStep()
    {

        Time.timeScale = 0f;
        mainCamera.currentTimeScale = 0f;
        tutorialPanel.SetActive(true);
        tutorialText.text = LeanLocalization.GetTranslationText("Tutorial" + (byte)curStep);

        switch (curStep)
        {
            case StepsOfTutorial.Step1Initial:
                imgHenry.GetComponent<RectTransform>().DOAnchorPosX(-200f, 1f).SetUpdate(true).SetEase(Ease.OutCubic);
                DrawCircle(mainCamera.GetComponent<Camera>().WorldToScreenPoint(GameObject.Find("prefabLoco3(Clone)").transform.position));
                DrawCircle(mainCamera.GetComponent<Camera>().WorldToScreenPoint(GameObject.FindGameObjectWithTag("StationBuild").transform.position));
                texture.Apply();
                timeToNextStep = 3;
                break;
            case StepsOfTutorial.Step2BuildRail:
                ClearAll();
                //Color pos of buttons rails
                DrawCircle(ButtonRailQuarter.transform.TransformPoint(
                    ButtonRailQuarter.GetComponent<RectTransform>().rect.center.x,
                    ButtonRailQuarter.GetComponent<RectTransform>().rect.center.y, 0
                    ));
                //Color centers of build rail
                DrawCircle(mainCamera.GetComponent<Camera>().WorldToScreenPoint(new Vector3(Drag2.GetXFromCeilNum(7), 1, Drag2.GetZFromCeilNum(6) - 18f)));
                texture.Apply();
                // Zero: OnRailFinishDragProject advances once the quarter rail is dragged to
                // (7,6).
                timeToNextStep = 0;
                fingerImage.gameObject.SetActive(true);
                seq = DOTween.Sequence();
                // drawedPoint holds corners, so adding half the diameter puts the finger on a
                // hole's centre. Here it moves from the quarter button to the target cell, looping
                // forever.
                fingerImage.position = drawedPoint[0] + new Vector3(diameter / 2, diameter / 2, 0);
                seq.AppendInterval(0.3f).Append(fingerImage.DOMove(drawedPoint[1] + new Vector3(diameter / 2, diameter / 2, 0), 1.0f))
                    .AppendInterval(0.5f).SetLoops(-1).SetUpdate(true);

                ButtonRailQuarter.enabled = true;
                // Clicks pass through the overlay so the player can use the button and the map.
                tutorialMask.raycastTarget = false;
                break;
            case StepsOfTutorial.Step3WaitTrain:
                // Reached from OnRailFinishBuild once the step 2 rail is built; a second train is
                // added and the overlay blocks input again.
                ClearAll();
                texture.Apply();
                timeToNextStep = 1f;
                seq.Kill();
                fingerImage.gameObject.SetActive(false);
                tutorialMask.raycastTarget = true;
                st.AppendTrain(LocomotiveScript.ColorOfTrain.Red, LocomotiveScript.ColorOfTrain.Yellow, 2);
                SoundManager.PlayGameStartTrain();
                break;
            case StepsOfTutorial.Step4BuildAlternative:
                // Three holes: the straight button, then the two cells CanRailBuild accepts in
                // this step, (8,7) and (6,5).
                DrawCircle(ButtonRailStraight.transform.TransformPoint(
                    ButtonRailStraight.GetComponent<RectTransform>().rect.center.x,
                    ButtonRailStraight.GetComponent<RectTransform>().rect.center.y, 0
                    ));
                DrawCircle(mainCamera.GetComponent<Camera>().WorldToScreenPoint(new Vector3(Drag2.GetXFromCeilNum(8) + 7.07f, 1, Drag2.GetZFromCeilNum(7) - 7.07f)));
                DrawCircle(mainCamera.GetComponent<Camera>().WorldToScreenPoint(new Vector3(Drag2.GetXFromCeilNum(6) + 7.07f, 1, Drag2.GetZFromCeilNum(5) - 7.07f)));
                texture.Apply();
                timeToNextStep = 0f;
                fingerImage.gameObject.SetActive(true);
                seq = DOTween.Sequence();
                fingerImage.position = drawedPoint[0] + new Vector3(diameter / 2, diameter / 2, 0);
                // The finger moves from the button to the first cell, jumps back with a
                // zero-length tween, then moves to the second cell.
                seq = seq.AppendInterval(0.3f).Append(fingerImage.DOMove(drawedPoint[1] + new Vector3(diameter / 2, diameter / 2, 0), 1.0f))
                    .AppendInterval(0.5f).Append(fingerImage.DOMove(drawedPoint[0] + new Vector3(diameter / 2, diameter / 2, 0), 0.0f))
                    .AppendInterval(0.3f).Append(fingerImage.DOMove(drawedPoint[2] + new Vector3(diameter / 2, diameter / 2, 0), 1.0f))
                    .AppendInterval(0.5f).SetLoops(-1).SetUpdate(true);

                ButtonRailStraight.enabled = true;
                tutorialMask.raycastTarget = false;
                break;
            case StepsOfTutorial.Step5SwitchToAnotherPath:
                // Reached once both step 4 rails have finished building and cnt_rails is back to
                // zero. The holes go over the light's green lamp, the bottom switch and the top
                // switch, in that order, using the objects cached by OnRailStartBuild.
                ClearAll();
                DrawCircle(mainCamera.GetComponent<Camera>().WorldToScreenPoint(svetofor.transform.Find("traffLite/green").position));
                DrawCircle(mainCamera.GetComponent<Camera>().WorldToScreenPoint(switch_bottom.transform.TransformPoint(switch_bottom.GetComponent<SphereCollider>().center)));
                DrawCircle(mainCamera.GetComponent<Camera>().WorldToScreenPoint(switch_top.transform.TransformPoint(switch_top.GetComponent<SphereCollider>().center)));
                texture.Apply();
                // This 22-second delay applies after the third click, when OnClickObjSwitcher
                // calls ClickNext.
                timeToNextStep = 22;
                seq.Kill();
                seq = DOTween.Sequence();
                fingerImage.position = drawedPoint[0] + new Vector3(diameter / 2, diameter / 2, 0);
                seq = seq.AppendInterval(0.3f).Append(fingerImage.DOMove(drawedPoint[1] + new Vector3(diameter / 2, diameter / 2, 0), 1.0f))
                    .AppendInterval(0.3f).Append(fingerImage.DOMove(drawedPoint[2] + new Vector3(diameter / 2, diameter / 2, 0), 1.0f))
                    .AppendInterval(0.3f).Append(fingerImage.DOMove(drawedPoint[0] + new Vector3(diameter / 2, diameter / 2, 0), 1.0f))
                    .SetLoops(-1).SetUpdate(true);

                // Each of the three objects gets its collider enabled and a TutorialClickChecker
                // bound to this class, which reports clicks to OnClickObjSwitcher.
                svetofor = ListOfRails.GetInstance().GetRail(7, 6, 315, true).begSvetofor.gameObject;
                svetofor.GetComponent<Collider>().enabled = true;
                svetofor.gameObject.AddComponent<TutorialClickChecker>();
                svetofor.GetComponent<TutorialClickChecker>().InitByTutorial(this);
                
                // The begin-switch colliders on the two new rails stay off, so only the
                // highlighted objects respond.
                ListOfRails.GetInstance().GetRail(6, 5, 315, false).colliderBegSwitch.enabled = false;
                ListOfRails.GetInstance().GetRail(8, 7, 315, false).colliderBegSwitch.enabled = false;

                switch_bottom.GetComponent<Collider>().enabled = true;

                switch_top.GetComponent<Collider>().enabled = true;
                switch_top.AddComponent<TutorialClickChecker>();
                switch_top.GetComponent<TutorialClickChecker>().InitByTutorial(this);
                
                switch_bottom.AddComponent<TutorialClickChecker>();
                switch_bottom.GetComponent<TutorialClickChecker>().InitByTutorial(this);
                break;
            case StepsOfTutorial.Step6ReturnSwitch:
                ClearAll();
                // One hole on the bottom switch only; clicking it advances to step 7 with no
                // delay.
                DrawCircle(mainCamera.GetComponent<Camera>().WorldToScreenPoint(switch_bottom.transform.TransformPoint(switch_bottom.GetComponent<SphereCollider>().center)));
                texture.Apply();
                timeToNextStep = 0;
                seq.Kill();
                fingerImage.gameObject.SetActive(false);
                switch_bottom.GetComponent<Collider>().enabled = true;
                switch_bottom.AddComponent<TutorialClickChecker>();
                switch_bottom.GetComponent<TutorialClickChecker>().InitByTutorial(this);
                GameObject.Find("prefabLoco3(Clone)").GetComponent<LocomotiveScript>().fMaxSpeed = 4.6f;
                break;
            case StepsOfTutorial.Step7TrainHasReached:
                // Started by OnTrainArchieved; highlights the station and launches one more train.
                // Step 8 then waits for a crash reported through OnTrainCrashed.
                ClearAll();
                DrawCircle(mainCamera.GetComponent<Camera>().WorldToScreenPoint(GameObject.FindGameObjectWithTag("StationBuild").transform.position));
                texture.Apply();
                timeToNextStep = 0;
                st.AppendTrain(LocomotiveScript.ColorOfTrain.Yellow, LocomotiveScript.ColorOfTrain.Red, 2);
                SoundManager.PlayGameStartTrain();
                tutorialMask.raycastTarget = true;
                break;
            case StepsOfTutorial.Step8TrainCrashedNeedRepair:
                // Started three seconds after OnTrainCrashed. The repair button and the crash site
                // are highlighted, and the button's click goes to OnClickRepair.
                ClearAll();
                DrawCircle(ButtonRepair.transform.TransformPoint(ButtonRepair.GetComponent<RectTransform>().rect.center.x,
                    ButtonRepair.GetComponent<RectTransform>().rect.center.y, 0));
                DrawCircle(mainCamera.GetComponent<Camera>().WorldToScreenPoint(GameObject.FindGameObjectWithTag("Crash").transform.position + new Vector3(0, 2, 0)));
                texture.Apply();
                timeToNextStep = 0f;
                ButtonRepair.interactable = true;
                ButtonRepair.onClick.AddListener(OnClickRepair);
                tutorialMask.raycastTarget = false;
                break;
            case StepsOfTutorial.Step9TutorialFinished:
                // Started two seconds after OnCrashFixed; dismissing it in ClickNext ends the
                // tutorial.
                ClearAll();
                texture.Apply();
                timeToNextStep = 0f;
                tutorialMask.raycastTarget = true;
                break;

        }
    }

    /// <summary>
    /// Second half of the repair step. It blocks further repair clicks, lets clicks pass through
    /// the repair panel's background, disables Button1 and makes Button2 call ClickNext, which
    /// moves curStep to step 9 with no delay. The holes move to the crash and to Button2.
    /// </summary>
    public void OnClickRepair()
    {
        ButtonRepair.interactable = false;
        GameObject.Find("Canvas").transform.Find("PanelRepair").GetComponent<Image>().raycastTarget = false;
        GameObject.Find("Canvas").transform.Find("PanelRepair/RepairPanelWithCities/Button1").GetComponent<Button>().interactable = false;
        // Its city script would turn it on again while that city is free.
        GameObject.Find("Canvas").transform.Find("PanelRepair/RepairPanelWithCities/Button1").GetComponent<ButtonOneCityRepair>().enabled = false;
        Transform go = GameObject.Find("Canvas").transform.Find("PanelRepair/RepairPanelWithCities/Button2");
        go.GetComponent<Button>().onClick.AddListener(ClickNext);
        ClearAll();
        DrawCircle(mainCamera.GetComponent<Camera>().WorldToScreenPoint(GameObject.FindGameObjectWithTag("Crash").transform.position + new Vector3(0, 2, 0)));
        DrawCircle(go.TransformPoint(
            go.GetComponent<RectTransform>().rect.center.x,
            go.GetComponent<RectTransform>().rect.center.y, 0));
        texture.Apply();
    }

    /// <summary>
    /// Called by a TutorialClickChecker on a click. Each object counts only once, because its
    /// collider is turned off and its checker removed.
    /// </summary>
    public void OnClickObjSwitcher(GameObject from)
    {
        from.GetComponent<Collider>().enabled = false;
        cnt_rails++;
        Destroy(from.GetComponent<TutorialClickChecker>());
        // && binds before ||, so the step advances on the third click in step 5 (the step 4 build
        // countdown left cnt_rails at zero) or on any click in step 6.
        if (cnt_rails == 3 && curStep == StepsOfTutorial.Step5SwitchToAnotherPath ||
            curStep == StepsOfTutorial.Step6ReturnSwitch)
        {
            ClickNext();
        }
    }

    /// <summary>
    /// Resumes the game and hides the panel. The Invoke is scheduled before curStep is incremented,
    /// but OnStartStep runs later and so sees the new step; e.g. leaving step 1 shows step 2 three
    /// seconds later. When timeToNextStep is zero, nothing is scheduled and a game callback must
    /// call OnStartStep.
    /// </summary>
    void ClickNext()
    {
        Time.timeScale = 1f;
        mainCamera.currentTimeScale = 1;
        tutorialPanel.SetActive(false);
        if (timeToNextStep > 0)
        {
            Invoke("OnStartStep", timeToNextStep);
        }
        // Dismissing step 9 reports completion and moves on to the next level.
        if (curStep == StepsOfTutorial.Step9TutorialFinished)
        {
            AnalyticsEvent.TutorialComplete("main");
            mainCamera.ToNextLevel(false);
        }
        curStep++;
    }

    /// <summary>
    /// Called when the player finishes dragging a rail; each dragged rail's cancel button is
    /// disabled so it cannot be removed. In step 2 one rail advances the tutorial. In step 4 the
    /// first rail is only counted, and the second disables the straight button and advances to step
    /// 5, leaving cnt_rails at 2 for OnRailFinishBuild.
    /// </summary>
    public void OnRailFinishDragProject(int ceilx, int ceilz, int rotation, bool isQuarter, ref RailProject inNewRail)
    {
        switch (curStep)
        {
            case StepsOfTutorial.Step2BuildRail:
                ButtonRailQuarter.enabled = false;
                inNewRail.transform.Find("cancelButton").GetComponent<Collider>().enabled = false;
                ClickNext();
                break;
            case StepsOfTutorial.Step4BuildAlternative:
                if (cnt_rails == 0)
                {
                    cnt_rails++;
                    inNewRail.transform.Find("cancelButton").GetComponent<Collider>().enabled = false;
                }
                else
                {
                    cnt_rails++;
                    ButtonRailStraight.enabled = false;
                    inNewRail.transform.Find("cancelButton").GetComponent<Collider>().enabled = false;
                    ClickNext();
                }
                break;
        }
    }

    public bool CanRailBuild(int ceilx, int ceilz, int rotation, bool isQuarter)
    {
        // Only cell (7,6) in step 2 and cells (8,7) or (6,5) in step 4 may be built, with any
        // rotation or shape; every other step refuses all cells.
        if (curStep == StepsOfTutorial.Step2BuildRail && ceilx == 7 && ceilz == 6)
        {
            return true;
        }
        if (curStep == StepsOfTutorial.Step4BuildAlternative)
        {
            if ((ceilx == 8 && ceilz == 7) || (ceilx == 6 && ceilz == 5)) return true;
        }
        return false;
    }


    /// <summary>
    /// When a rail starts building, all lights and switches lose their colliders until step 5
    /// re-enables the chosen ones, and the three objects around cell (7,6) are cached.
    /// </summary>
    public void OnRailStartBuild(int ceilx, int ceilz, int rotation, bool isQuarter)
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Svetofor"))
        {
            go.GetComponent<BoxCollider>().enabled = false;
        }

        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Switch"))
        {
            go.GetComponent<Collider>().enabled = false;
        }

        svetofor = ListOfRails.GetInstance().GetRail(7, 6,
                                315, true).begSvetofor.gameObject;
        switch_bottom = ListOfRails.GetInstance().GetRail(7, 6,
                                315, true).colliderEndSwitch.gameObject;
        switch_top = ListOfRails.GetInstance().GetRail(7, 6,
                                225, true).colliderBegSwitch.gameObject;
    }

    /// <summary>
    /// In step 3 a finished build shows that step. In step 5 each finished build lowers cnt_rails
    /// from 2, and the step appears after the second build.
    /// </summary>
    public void OnRailFinishBuild(int ceilx, int ceilz, int rotation, bool isQuarter)
    {
        if (curStep == StepsOfTutorial.Step3WaitTrain)
        {
            OnStartStep();
        }
        if (curStep == StepsOfTutorial.Step5SwitchToAnotherPath)
        {
            cnt_rails--;
            if (cnt_rails == 0)
            {
                OnStartStep();
            }
        }
    }

    public void OnTrainOut()
    {

    }

    public void OnTrainCrashed()
    {
        // Only a crash during step 8 schedules that step, three seconds later.
        if (curStep == StepsOfTutorial.Step8TrainCrashedNeedRepair)
        {
            Invoke("OnStartStep", 3f);
        }
    }

    public void OnTrainArchieved(LocomotiveScript.ColorOfTrain clr, List<int> listOfTypeCarriages)
    {
        if (curStep == StepsOfTutorial.Step7TrainHasReached)
            OnStartStep();
    }

    public void OnCrashFixed()
    {
        if (curStep == StepsOfTutorial.Step9TutorialFinished)
        {
            Invoke("OnStartStep", 2f);
        }
    }

    public override void UpdateTranslation(LeanTranslation translation)
    {
        // tutorialText is null until Start has run, so a language change before then is ignored.
        if (tutorialText != null)
        {
            tutorialText.text = LeanLocalization.GetTranslationText("Tutorial" + (byte)curStep);
        }
    }

    public bool TreeNeedReplace(int ceilx, int ceilz)
    {
        return false;
    }
}
