/*
 * Runs the eleventh quest scene with one character, henry, created on the left under the dialog
 * layer. OnLight fades in the backdrop and plays his entry trigger. Dialog step 3 moves him 1050
 * units left, plays his exit trigger and fades the backdrop; the dialog never waits here.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class QuestLevel11 : MonoBehaviour, IQuestLevel
{
    GameObject henry;
    DialogLayer DialogPersonsLayer;

    public void Init()
    {
        this.enabled = false;
        DialogPersonsLayer = GameObject.Find("Canvas").transform.Find("DialogPersonsLayer").GetComponent<DialogLayer>();
        henry = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogLeft"), DialogPersonsLayer.transform);
        henry.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Henry");
        henry.GetComponentInChildren<Image>().SetNativeSize();
    }

    public void OnNextDialog(int iNumDialog)
    {
        switch (iNumDialog)
        {                
            case 3:
                {
                    Vector2 v = henry.GetComponent<RectTransform>().anchoredPosition;
                    // The 1050-unit jump puts him on the far side before the RightToLeftAndFinish
                    // trigger plays.
                    v.x -= 1050f;
                    henry.GetComponent<RectTransform>().anchoredPosition = v;
                    henry.GetComponent<Animator>().SetTrigger("RightToLeftAndFinish");
                    DialogPersonsLayer.NeedToHide();
                }
                break;
        }
    }
    // Use this for initialization
    void Start()
    {
        this.enabled = false;
        
    }

    public void OnLight()
    {
        DialogPersonsLayer.NeedToShow();
        henry.GetComponent<Animator>().SetTrigger("LeftToRight");
    }

    public void OnDetailRepair(string szNameInternal)
    {
    }

    public void OnBuyDetailButton()
    {
    }

    public bool IsNextDialogNeedWait()
    {
        return false;
    }

    public void InitOnButtonAngar()
    {
        // Reruns Init, creating another henry on each call.
        Init();
    }
}
