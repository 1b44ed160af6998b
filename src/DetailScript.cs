/*
 * Controls one part row: it shows the part's localized name and price, wires its buy button to the
 * manager, and animates the row's anchoredPosition. The component stays disabled except while
 * moving. Each move sets StartPosition, EndPosition, startTime and moveTime and enables it, and
 * Update interpolates linearly until moveTime has passed, then snaps to EndPosition. A bought row
 * is reparented to Canvas for its flight and, on arrival, into the repaired list's content.
 */
using System;
using DG.Tweening;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class DetailScript : MonoBehaviour
{
    private float startTime;
    private float moveTime = 2f;
    bool needAttachToCanvas;
    Vector2 EndPosition;
    Vector2 StartPosition;
    private DetailManager managerparent;
    private RectTransform rt;

    public QuestTrainInfo.TrainPart trainPart;
    public Button buyButton;
    public GameObject disablePanel;
    public Text textDetail;

    void Start()
    {
        // Disabled at start so Update runs only after a move call enables it.
        this.enabled = false;
    }

    void Update()
    {           
            if (Time.time - startTime >= moveTime)
            {
                this.enabled = false;
                rt.anchoredPosition = EndPosition;
                if (needAttachToCanvas)
                {
                    // Reparenting keeps the world position, so EndPosition is read again in the
                    // new parent's coordinates for later NeedToMoveDown offsets.
                    this.transform.SetParent(GameObject.Find("Canvas/RepairDetails/ScrollRepaired/Viewport/Content").transform, true);
                    needAttachToCanvas = false;
                    EndPosition = rt.anchoredPosition;
                }
            }
            else
                rt.anchoredPosition = Vector2.Lerp(StartPosition, EndPosition, ( Time.time - startTime) / moveTime);
    }

    public void UpdateText()
    {
        textDetail.text = LeanLocalization.GetTranslationText(trainPart.NameView) + (trainPart.IsFree() ? string.Empty : " - $" + trainPart.Price + "\u00A0000");
    }

    public void InitEverything(DetailManager inparent, float position, QuestTrainInfo.TrainPart inpart, bool bRepaired)
    {
        trainPart = inpart;
        rt = GetComponent<RectTransform>();

        // x is fixed at -5, and the manager supplies y.
        rt.anchoredPosition = new Vector2(-5, position);
        // EndPosition must match the current position because later moves offset from EndPosition,
        // not from where the row is drawn.
        EndPosition = rt.anchoredPosition;
        UpdateText();
        if (trainPart.IsFree())
            buyButton.GetComponentInChildren<LeanLocalizedText>().PhraseName = "BuyForFree";

        managerparent = inparent;
        if (bRepaired)
        {
            buyButton.gameObject.SetActive(false);
            disablePanel.SetActive(false);
        }
        else
        if (GameMoney.GetInstance().GetMoney() - 100 - trainPart.Price >= 0 || trainPart.IsFree())
        {
            buyButton.onClick.AddListener(delegate
            {
                // The y is read at click time so it reflects any moves made since setup.
                managerparent.OnClickDetail(this, GetComponent<RectTransform>().anchoredPosition.y);
            });
            disablePanel.SetActive(false);
        }
        else
        {
            SetDisabled();
        }
    }

    public void SetDisabled()
    {
        disablePanel.SetActive(true);
        buyButton.interactable = false;
        // Turning off raycasts on the button's image and text also stops them receiving clicks.
        buyButton.GetComponent<Image>().raycastTarget = false;
        buyButton.GetComponentInChildren<Text>().raycastTarget = false;
    }

    public void MoveToRepaired()
    {
        transform.SetParent(GameObject.Find("Canvas").transform, true);
        needAttachToCanvas = true;
        EndPosition = new Vector2(-42f, -420f);
        StartPosition = rt.anchoredPosition;
        this.enabled = true;
        startTime = Time.time;
        // The row moves down at 700 units per second: going from y -110 to -420 takes 310/700,
        // about 0.44 seconds.
        moveTime = -(EndPosition.y - StartPosition.y) / 700f;
        buyButton.gameObject.SetActive(false);
        disablePanel.SetActive(false);
    }

    public void NeedToMoveUp(float inPos)
    {
        buyButton.interactable = false;
        if (rt.anchoredPosition.y < inPos)
        {
            // Adds to the previous EndPosition rather than the current position, so a row still
            // moving from an earlier shift lands one full row higher.
            EndPosition = new Vector2(-5f, EndPosition.y + 105);
            StartPosition = rt.anchoredPosition;
            this.enabled = true;
            startTime = Time.time;
            moveTime = UnityEngine.Random.Range(0.6f, 0.2f);
        }
    }

    public void EnableBuyButton()
    {
        buyButton.interactable = true;
    }

    public void NeedToMoveDown()
    {
        EndPosition.y -= 105f;
        StartPosition = rt.anchoredPosition;
        this.enabled = true;
        startTime = Time.time;
        moveTime = UnityEngine.Random.Range(0.6f, 0.2f);
    }
}
