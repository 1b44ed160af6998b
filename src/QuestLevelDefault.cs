/*
 * Fallback quest for any level number without its own class. Init spawns the Henry portrait on the
 * dialog layer. OnLight shows the layer and plays the LeftToRight animation. Dialog 2 moves him
 * 1050 units left, fires the exit animation and hides the layer. InitOnButtonAngar runs the same
 * setup as Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestLevelDefault : MonoBehaviour, IQuestLevel
{
	GameObject henry;
    DialogLayer DialogPersonsLayer;

    #region Implement IQuestLevel

    public void Init()
    {
        enabled = false;

        DialogPersonsLayer = GameObject.Find("Canvas").transform.Find("DialogPersonsLayer").GetComponent<DialogLayer>();
        
        //Мальчик заходит в кадр
        henry = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogLeft"), DialogPersonsLayer.transform);
        henry.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Henry");
        henry.GetComponentInChildren<Image>().SetNativeSize();
    }

    public void OnNextDialog(int iNumDialog)
    {
        if(iNumDialog == 2)
        {
            // Shifts the current anchored x by 1050 to the left, for example from 300 to -750,
            // then fires the exit trigger.
            Vector2 henryCurPos = henry.GetComponent<RectTransform>().anchoredPosition;
            henryCurPos.x -= 1050;
            henry.GetComponent<RectTransform>().anchoredPosition = henryCurPos;
            henry.GetComponent<Animator>().SetTrigger("RightToLeftAndFinish");

            DialogPersonsLayer.NeedToHide();
        }
    }

    void Start()
    {
        enabled = false;
    }

    public void OnLight()
    {
        DialogPersonsLayer.NeedToShow();
        henry.GetComponent<Animator>().SetTrigger("LeftToRight");
    }

    public void OnDetailRepair(string szNameInternal)
    {
        //nothing to do here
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
        Init();
    }

    #endregion
}
