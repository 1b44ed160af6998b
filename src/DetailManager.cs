/*
 * Builds the train repair screen as two scrolling lists of part rows, unrepaired and repaired,
 * each row 105 units tall, and charges the player when a part is bought. A purchase moves the part
 * between the train's lists, saves it, and animates the rows. After 1.8 seconds StartRepair
 * enables the part's Animator in the hangar scene, and 2.4 seconds later FinishRepair unlocks the
 * camera, re-enables buy buttons and tells QuestManager. szDetailName carries the bought part's
 * name from OnClickDetail into those delayed callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Lean.Localization;
using UnityEngine.Analytics;

public class DetailManager : LeanLocalizedBehaviour
{
    public GameObject prefabDetailView;
    public GameObject contentPlaceUnrepaired;
    public GameObject contentPlaceRepaired;
    private QuestTrainInfo.Train m_train;
    public Text textWithMoney;
    public GameObject bottomPanel;
    public CameraRotateController rotateController;
    private List<DetailScript> listDetailsUnrepaired = new List<DetailScript>();
    private List<DetailScript> listDetailsRepaired = new List<DetailScript>();
    private string szDetailName;
    // Use this for initialization
    void Start()
    {

    }

    public void InitDetails(QuestTrainInfo.Train intrain)
    {
        m_train = intrain;
        // Repaired content height is set up front from the part count because every repaired part
        // gets a row.
        contentPlaceRepaired.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 105 * m_train.parts_repaired.Count);

        int counter = 0;
        bool ableToRepair = false;
        foreach (QuestTrainInfo.TrainPart trainPart in m_train.parts_unrepaired)
        {
            // Unrepaired parts above the player's level get no row and don't advance counter, so
            // the rows that are shown stay packed with no gaps.
            if (trainPart.MinLevel > GameMoney.GetInstance().level)
                continue;
            DetailScript detailView = Instantiate(prefabDetailView).GetComponent<DetailScript>();
            detailView.transform.SetParent(contentPlaceUnrepaired.transform, false);


            // Row y is -105 * counter - 5, so the first three rows sit at -5, -110 and -215.
            detailView.InitEverything(this, -105 * counter - 5, trainPart, false);
            // The money panel appears only if at least one shown part costs money, so a list of
            // only free parts hides it.
            if (!trainPart.IsFree()) ableToRepair = true;
            listDetailsUnrepaired.Add(detailView);
            counter++;
        }
        // Height follows counter, the number of rows actually created, not the full unrepaired
        // count.
        contentPlaceUnrepaired.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 105 * counter);
        counter = 0;
        foreach (QuestTrainInfo.TrainPart trainPart in m_train.parts_repaired)
        {
            DetailScript detailView = Instantiate(prefabDetailView).GetComponent<DetailScript>();
            detailView.transform.SetParent(contentPlaceRepaired.transform, false);
            detailView.InitEverything(this, -105 * counter - 5, trainPart, true);
            listDetailsRepaired.Add(detailView);
            counter++;
        }
        SetTextMoney(ableToRepair);
    }

    void SetTextMoney(bool bNeedShow)
    {
        if (bNeedShow)
        {
            bottomPanel.SetActive(true);
            // Amounts are kept in thousands, with a no-break space and "000" appended. The first
            // 100 is held back, so with money 350 the total reads $350 000 and the available
            // amount reads $250 000 in green; at 100 or less it shows $0 in red.
            textWithMoney.text = LeanLocalization.GetTranslationText("MoneyAll")+" - $" + GameMoney.GetInstance().GetMoney() + "\u00A0000\n" + LeanLocalization.GetTranslationText("MoneyAvailiable")+" - <size=40>" + (GameMoney.GetInstance().GetMoney() - 100 <= 0 ? "<color=red>$0" : "<color=green>$" + (GameMoney.GetInstance().GetMoney() - 100) + "\u00A0000") + "</color></size>\n" + LeanLocalization.GetTranslationText("MoneyNotFullReason");
        }
        else
        {
            bottomPanel.SetActive(false);
        }

    }

    public void OnClickDetail(DetailScript detailSlot, float pos)
    {
        // Free parts skip the sound, the charge and the money save but still go through the rest
        // of the repair.
        if (!detailSlot.trainPart.IsFree())
        {
            SoundManager.PlayQuestBuy();
            GameMoney.GetInstance().IncrementMoney(-detailSlot.trainPart.Price);
            GameMoney.GetInstance().IncrementGoalMoneyOnBuy(-detailSlot.trainPart.Price);
            GameMoney.SaveFile();
            SetTextMoney(true);
        }
        // The analytics event is sent for free parts too, with their price and the balance after
        // any charge.
        AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "store", (float)detailSlot.trainPart.Price, detailSlot.trainPart.NameInternal, GameMoney.GetInstance().GetMoney(), m_train.Name, GameMoney.GetInstance().level.ToString());
        // The train data is changed before Serialize so the saved state already holds the part as
        // repaired.
        m_train.parts_unrepaired.Remove(detailSlot.trainPart);
        m_train.parts_repaired.Add(detailSlot.trainPart);
        szDetailName = detailSlot.trainPart.NameInternal;
        QuestTrainInfo.Serialize();
        rotateController.MoveToDefaultPosAndLock();
        // Each content area changes by exactly one 105-unit row to match the move.
        contentPlaceUnrepaired.GetComponent<RectTransform>().sizeDelta = new Vector2(0, contentPlaceUnrepaired.GetComponent<RectTransform>().sizeDelta.y - 105);
        contentPlaceRepaired.GetComponent<RectTransform>().sizeDelta = new Vector2(0, contentPlaceRepaired.GetComponent<RectTransform>().sizeDelta.y + 105);
        // Scrolling the repaired list to the top shows the slot where the new row will land.
        transform.Find("ScrollRepaired").GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
        //как будто перемещаем поезд вниз на ремонт
        detailSlot.MoveToRepaired();
        // The clicked row is removed first so the loop below does not shift or disable it.
        listDetailsUnrepaired.Remove(detailSlot);
        foreach (DetailScript detailNext in listDetailsUnrepaired)
        {
            // NeedToMoveUp makes every remaining buy button non-interactable until FinishRepair,
            // while only rows below pos slide up one row.
            detailNext.NeedToMoveUp(pos);
            // Uses the same 100 reserve as InitEverything: with money 250 after paying, a part
            // priced 160 exceeds 150 and is greyed out.
            if (detailNext.trainPart.Price > GameMoney.GetInstance().GetMoney() - 100)
            {
                detailNext.SetDisabled();
            }
        }

        foreach (DetailScript detailNext in listDetailsRepaired)
        {
            // Existing repaired rows slide down one row to free the top slot for the arriving
            // part.
            detailNext.NeedToMoveDown();
        }

        // Added after the loop so the new row is not pushed down with the others.
        listDetailsRepaired.Add(detailSlot);

        // Invoke finds the method by name, so renaming StartRepair or FinishRepair silently stops
        // the sequence.
        Invoke("StartRepair", 1.8f);
    }

    void StartRepair()
    {
        // The part model is found by the path Angar/<train Name>/<part NameInternal>, so the scene
        // hierarchy must match those names.
        GameObject.Find("Angar/" + m_train.Name + "/" + szDetailName).GetComponent<Animator>().enabled = true;
        Invoke("FinishRepair", 2.4f);
    }

    void FinishRepair()
    {
        rotateController.UnlockMoveToDefaultPos();
        // Turns back on the buttons that NeedToMoveUp made non-interactable during the purchase.
        foreach (DetailScript detailNext in listDetailsUnrepaired)
        {
            detailNext.EnableBuyButton();
        }
        GameObject.Find("QuestManager").GetComponent<QuestManager>().OnDetailRepair(szDetailName);
    }

    public override void UpdateTranslation(LeanTranslation translation)
    {
        if (textWithMoney != null)
        {
            // The money text is rebuilt only while the panel is shown, so a hidden panel stays
            // hidden after a language change.
            if (bottomPanel.activeSelf)
            {
                SetTextMoney(true);
            }
            foreach (DetailScript detailNext in listDetailsUnrepaired)
            {
                detailNext.UpdateText();
            }
            foreach (DetailScript detailNext in listDetailsRepaired)
            {
                detailNext.UpdateText();
            }
        }
    }
}
