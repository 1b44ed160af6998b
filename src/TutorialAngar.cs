/*
 * Shows a two-message tutorial that points at the ButtonAngar button. Init builds a darkened
 * screen-sized texture for the TutorialPanel's RawImage and loads the dialog prefab. It also hooks
 * pointer-down on the panel to ClickNext and schedules the first step after timeout seconds. Each
 * call then advances curStep: step 0 pauses the game and cuts a clear circle over the button, and
 * step 1 swaps the text. Any later click restores the camera's time scale and hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using Lean.Localization;

public class TutorialAngar : MonoBehaviour
{
    GameObject tutorialPanel;
    Text tutorialText;

    int diameter;
    Color[] colors;
    Color[] colorsClear;
    Texture2D texture;
    MainCameraScript mainCamera;
    GameObject imgHenry;
    int curStep;

    List<Vector3> drawedPoint = new List<Vector3>();

    void Start()
    {
        enabled = false;
    }

    public void Init(float timeout)
    {
        // The spotlight size is a tenth of the screen width: a 1920 px screen gives diameter 192
        // and a clear radius of 96.
        diameter = Screen.width / 10;

        colors = new Color[diameter * diameter];
        colorsClear = new Color[diameter * diameter];

        texture = new Texture2D(Screen.width, Screen.height);

        for (int x = 0; x < diameter; ++x)
        {
            for (int y = 0; y < diameter; ++y)
            {
                // Pixels within diameter/2 of the block centre are transparent and the rest are
                // 0.8-alpha black. So colors[0], the corner pixel, is the dark shade, and it fills
                // colorsClear and the whole texture. With diameter 192, the corner lies about 136
                // px from the centre, outside the 96 px radius.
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

        mainCamera = GameObject.Find("Main Camera").GetComponent<MainCameraScript>();

        tutorialPanel = GameObject.Find("Canvas").transform.Find("TutorialPanel").gameObject;

        imgHenry = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogTutorial"), tutorialPanel.transform);
        imgHenry.GetComponent<RectTransform>().anchoredPosition = new Vector2(600f, 0f);

        EventTrigger.Entry click = new EventTrigger.Entry();
        click.eventID = EventTriggerType.PointerDown;
        click.callback.AddListener((data) =>
        {
            ClickNext();
        });

        tutorialPanel.GetComponent<EventTrigger>().triggers.Add(click);

        tutorialPanel.GetComponent<RawImage>().material.mainTexture = texture;

        tutorialText = tutorialPanel.transform.Find("PanelTutorialDialog/TextTutorial").GetComponent<Text>();

        Invoke("ClickNext", timeout);
    }

    void ClickNext()
    {
        switch (curStep)
        {
            case 0:

                // A time scale of 0 pauses the game, while SetUpdate(true) lets the dialog still
                // slide in on unscaled time.
                Time.timeScale = 0;
                tutorialPanel.SetActive(true);

                imgHenry.GetComponent<RectTransform>().DOAnchorPosX(-200, 1f).SetUpdate(true).SetEase(Ease.InOutBack);

                tutorialText.text = LeanLocalization.GetTranslationText("Level4.tut" + curStep);

                DrawCircle(GameObject.Find("ButtonAngar").transform.TransformPoint(GameObject.Find("ButtonAngar").GetComponent<RectTransform>().rect.center.x, GameObject.Find("ButtonAngar").GetComponent<RectTransform>().rect.center.y, 0));

                texture.Apply();

                curStep++;

                break;
            case 1:

                tutorialText.text = LeanLocalization.GetTranslationText("Level4.tut" + curStep);

                curStep++;

                break;

            default:

                Time.timeScale = mainCamera.currentTimeScale;

                tutorialPanel.SetActive(false);

                Destroy(imgHenry);

                break;
        }
    }

    void DrawCircle(Vector3 d)
    {
        // Turns the centre into the block's lower-left corner and clamps it so the block fits
        // inside the texture. A centre at x=50 with diameter 192 gives -46, which is clamped to 0,
        // so near an edge the hole sits off the target.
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
        foreach (Vector3 v in drawedPoint)
        {
            texture.SetPixels((int)v.x, (int)v.y, diameter, diameter, colorsClear);
        }

        drawedPoint.Clear();
    }
}
