/*
 * Runs the second quest scene. Init hides the first full-screen image, shows the interior sprite
 * on the second and creates the father on the left, and OnLight then fades in the backdrop and
 * brings him in. No dialog step does anything, and the dialog never waits.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class QuestLevel2 : MonoBehaviour, IQuestLevel
{

    DialogLayer DialogPersonsLayer;

    GameObject father;
    public Image questFullScreenImage2;

    // Use this for initialization
    void Start()
    {
        this.enabled = false;
    }

    public void Init()
    {
        this.enabled = false;
        DialogPersonsLayer = GameObject.Find("Canvas").transform.Find("DialogPersonsLayer").GetComponent<DialogLayer>();
        // GameObject.Find returns only active objects, so QuestFullScreenImage must be active when
        // Init runs.
        GameObject.Find("QuestFullScreenImage").SetActive(false);
        questFullScreenImage2 = GameObject.Find("QuestFullScreenImage2").GetComponent<Image>();
        questFullScreenImage2.overrideSprite = Resources.Load<Sprite>("questImages/level1.2");
        // Restores full opacity, since level 1's opening sequence fades this same image to
        // transparent.
        questFullScreenImage2.GetComponent<Image>().color = Color.white;
        questFullScreenImage2.GetComponent<AspectRatioFitter>().aspectRatio = 1.87265f;
        father = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogLeft"), DialogPersonsLayer.transform);
        father.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Father");
        father.GetComponentInChildren<Image>().SetNativeSize();
    }

    public void OnNextDialog(int iNumDialog)
    {
    }

    public void OnLight()
    {
        DialogPersonsLayer.NeedToShow();
        father.GetComponent<Animator>().SetTrigger("LeftToRight");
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
        Init();
    }
}
