/*
 * Walks the player through deleting a rail, highlighting one target at a time with a clear circle
 * cut into a darkened full-screen texture. Init builds that texture and the dialog, then schedules
 * StartTutorial. StartTutorial blocks the RailDestroyer, routes panel pointer-downs with their
 * screen position to ClickNext, and runs step 0 at once. From step 2 on, a click counts only
 * within the circle's radius of the current target. Each accepted click performs the real action,
 * moves the highlight and advances curStep.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using Lean.Localization;

public class TutorialRailDestroyer : MonoBehaviour
{
    GameObject tutorialPanel;
    Text tutorialText;

    int diameter;
    Color[] colors;
    Color[] colorsClear;
    Texture2D texture;
    MainCameraScript mainCamera;
    GameObject imgHenry;

    Vector2 point_button;
    Vector2 point_rail;
    Rail rail_for_delete;
    Vector2 point_OK_button;


    int curStep;

    List<Vector3> drawedPoint = new List<Vector3>();

    void Start()
    {
        enabled = false;
    }

    public void Init(float timeout)
    {
        // Same overlay setup as before: the diameter is a tenth of the screen width, pixels inside
        // diameter/2 are clear, and colors[0] is the dark corner shade that fills the rest.
        diameter = Screen.width / 10;

        colors = new Color[diameter * diameter];
        colorsClear = new Color[diameter * diameter];

        texture = new Texture2D(Screen.width, Screen.height);

        for (int x = 0; x < diameter; ++x)
        {
            for (int y = 0; y < diameter; ++y)
            {
                colors[x * diameter + y] = Mathf.Sqrt((x - diameter / 2) * (x - diameter / 2) + (y - diameter / 2) * (y - diameter / 2)) <= diameter / 2 ? Color.clear : new Color(0, 0, 0, 0.8f);
                colorsClear[x * diameter + y] = colors[0];
            }
        }
        for (int i = 0; i < Screen.width; i++)
        {
            for (int j = 0; j < Screen.height; j++)
            {
                texture.SetPixel(i, j, colors[0]);
            }
        }
        texture.Apply();

        mainCamera = GameObject.Find("Main Camera").GetComponent<MainCameraScript>();

        tutorialPanel = GameObject.Find("Canvas").transform.Find("TutorialPanel").gameObject;

        imgHenry = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogTutorial"), tutorialPanel.transform);
        imgHenry.GetComponent<RectTransform>().anchoredPosition = new Vector2(600f, 0f);

        tutorialText = tutorialPanel.transform.Find("PanelTutorialDialog/TextTutorial").GetComponent<Text>();

        Invoke("StartTutorial", timeout);
    }

    void StartTutorial()
    {
        GameObject.Find("RailDestroyer").GetComponent<RailDestroyer>().bBlock = true;

        EventTrigger.Entry click = new EventTrigger.Entry();
        click.eventID = EventTriggerType.PointerDown;
        click.callback.AddListener((data) =>
        {
            ClickNext(((PointerEventData)data).position);
        });

        // Existing triggers are cleared first so that only this handler answers clicks on the
        // shared panel.
        tutorialPanel.GetComponent<EventTrigger>().triggers.Clear();
        tutorialPanel.GetComponent<EventTrigger>().triggers.Add(click);

        tutorialPanel.GetComponent<RawImage>().material.mainTexture = texture;

        // The flag is saved when the tutorial starts, not when it ends.
        PlayerPrefs.SetInt("TutorialRailDestroyer", 1);

        // Step 0 ignores the position, so Vector2.zero simply starts it.
        ClickNext(Vector2.zero);
    }

    void ClickNext(Vector2 pos)
    {
        switch (curStep)
        {
            case 0:

                Time.timeScale = 0;
                tutorialPanel.SetActive(true);

                imgHenry.GetComponent<RectTransform>().DOAnchorPosX(-200, 1f).SetUpdate(true).SetEase(Ease.InOutBack);

                tutorialText.text = LeanLocalization.GetTranslationText("Tutorial.TutorialRailDestroyer." + curStep);

                curStep++;

                break;
            case 1:

                tutorialText.text = LeanLocalization.GetTranslationText("Tutorial.TutorialRailDestroyer." + curStep);

                // The highlight centre is the button's rect centre moved 34 units down in its
                // local space.
                Vector3 p = GameObject.Find("ButtonDestroyRails").transform.TransformPoint(GameObject.Find("ButtonDestroyRails").GetComponent<RectTransform>().rect.center.x, GameObject.Find("ButtonDestroyRails").GetComponent<RectTransform>().rect.center.y - 34, 0);
				point_button.Set(p.x, p.y);

                DrawCircle((Vector3)point_button);

                texture.Apply();

                curStep++;

                break;
            case 2:

                // A click farther than diameter/2 from the target returns without advancing. With
                // diameter 192, a click 100 px away is ignored and the same step runs on the next
                // click.
                if (Vector2.Distance(pos, point_button) > diameter / 2) return;

                GameObject.Find("ButtonDestroyRails").GetComponent<Button>().onClick.Invoke();

                // A quarter rail at cell (2,5) with rotation 225 is added when CheckAppendRail2
                // allows it, then fetched for step 3.
                if (ListOfRails.GetInstance().CheckAppendRail2(2, 5, 225, true))
                {
                    GameObject.Find("Canvas").GetComponent<startup>().AppendRail(2, 5, 225, true);
                }

                rail_for_delete = ListOfRails.GetInstance().GetRail(2, 5, 225, true);

                // The rail's world point, the cell position shifted 18 units on x at height 1, is
                // projected to screen pixels to place the next highlight.
                Vector3 p2 = mainCamera.GetComponent<Camera>().WorldToScreenPoint(new Vector3(Drag2.GetXFromCeilNum(2) + 18, 1, Drag2.GetZFromCeilNum(5)));
                point_rail.Set(p2.x, p2.y);

                ClearAll();
                DrawCircle(p2);

                texture.Apply();

                tutorialText.text = LeanLocalization.GetTranslationText("Tutorial.TutorialRailDestroyer." + curStep);

                curStep++;
                break;
            case 3:

                if (Vector2.Distance(pos, point_rail) > diameter / 2) return;

				RailDestroyer railDestr = GameObject.Find("RailDestroyer").GetComponent<RailDestroyer>();
                railDestr.SetRailSelected(rail_for_delete);

				// The dialog's OK button is located by projecting its transform position to the
				// screen, the same way as the rail.
				Vector3 p3 = mainCamera.GetComponent<Camera>().WorldToScreenPoint(railDestr.transform.Find("DialogDestroy/OK").transform.position);
				point_OK_button.Set(p3.x, p3.y);

				ClearAll();

				DrawCircle(p3);
				texture.Apply();

                tutorialText.text = LeanLocalization.GetTranslationText("Tutorial.TutorialRailDestroyer." + curStep);
                curStep++;
                break;
			case 4:

				if (Vector2.Distance(pos, point_OK_button) > diameter / 2) return;

				GameObject.Find("RailDestroyer").GetComponent<RailDestroyer>().OnClickDialogButton("OK");

				tutorialText.text = LeanLocalization.GetTranslationText("Tutorial.TutorialRailDestroyer." + curStep);

				// The highlight moves back to the destroy button for the final click.
				ClearAll();
				DrawCircle(point_button);
				texture.Apply();

				curStep++;

				break;
            default:

                // The final click unblocks the destroyer before invoking the button again. It then
                // restores the time scale kept on the main camera and destroys the dialog, the
                // texture and this component.
                if (Vector2.Distance(pos, point_button) > diameter / 2) return;

                GameObject.Find("RailDestroyer").GetComponent<RailDestroyer>().bBlock = false;

                GameObject.Find("ButtonDestroyRails").GetComponent<Button>().onClick.Invoke();

                Time.timeScale = mainCamera.currentTimeScale;

                tutorialPanel.SetActive(false);

                Destroy(imgHenry);
                Destroy(texture);
                Destroy(this);

                break;
        }
    }

    void DrawCircle(Vector3 d)
    {
        // Turns the centre into the lower-left corner and clamps it inside the texture. The stored
        // corner lets ClearAll repaint the same block dark.
        d.x -= diameter / 2;
        d.y -= diameter / 2;

        if (d.x < 0) d.x = 0;
        if (d.x > Screen.width - diameter) d.x = Screen.width - diameter;

        if (d.y < 0) d.y = 0;
        if (d.y > Screen.height - diameter) d.y = Screen.height - diameter;

        texture.SetPixels((int)d.x, (int)d.y, diameter, diameter, colors);
        drawedPoint.Add(d);
    }

    void ClearAll()
    {
        // Repaints every recorded block with the dark shade, closing all the holes; callers apply
        // the texture afterwards.
        foreach (Vector3 v in drawedPoint)
        {
            texture.SetPixels((int)v.x, (int)v.y, diameter, diameter, colorsClear);
        }

        drawedPoint.Clear();
    }
}
