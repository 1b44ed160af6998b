/*
 * Runs the tenth quest scene with son and lady created from DOTween-driven dialog prefabs at fixed
 * positions. Init blocks camera rotation and shows the dialog backdrop at once. Dialog step 4
 * slides both characters across with an InOutBack ease, fades the backdrop and unblocks the
 * camera, and other steps do nothing. OnLight shrinks the son to 0.8 scale and dims him to dark
 * grey over one second.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class QuestLevel10 : MonoBehaviour, IQuestLevel
{

    DialogLayer DialogPersonsLayer;

    GameObject son, lady;
    public Image questFullScreenImage;
    bool bBlockDialog;

    public void Init()
    {
        this.enabled = false;
        DialogPersonsLayer = GameObject.Find("Canvas").transform.Find("DialogPersonsLayer").GetComponent<DialogLayer>();
        son = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogDotweenRight"), DialogPersonsLayer.transform);
        son.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Son");
        son.GetComponentInChildren<Image>().SetNativeSize();
        son.GetComponent<RectTransform>().anchoredPosition = new Vector3(-600f, 200f,0);

        lady = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogDotweenLeft"), DialogPersonsLayer.transform);
        lady.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/LadyM");
        lady.GetComponentInChildren<Image>().SetNativeSize();
        // A scale x of -1 mirrors the lady horizontally.
        lady.GetComponent<RectTransform>().localScale = new Vector3(-1f, 1f, 1f);
        lady.GetComponent<RectTransform>().anchoredPosition = new Vector3(400f, 200f, 0);

        // The camera stays blocked from Init until step 4 calls Unblock.
        GameObject.Find("Main Camera").GetComponent<CameraRotateController>().Block();
        DialogPersonsLayer.NeedToShowImediatly();

    }

    public void OnNextDialog(int iNumDialog)
    {
        switch (iNumDialog)
        {
                
            case 4:
                {
                    // The characters swap sides over one second: the son moves to x 300 and the
                    // lady to x -260.
                    son.GetComponent<RectTransform>().DOAnchorPosX(300f, 1f).SetEase(Ease.InOutBack);
                    lady.GetComponent<RectTransform>().DOAnchorPosX(-260, 1f).SetEase(Ease.InOutBack);
                    DialogPersonsLayer.NeedToHide();
                    GameObject.Find("Main Camera").GetComponent<CameraRotateController>().Unblock();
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
        son.GetComponent<RectTransform>().DOScale(0.8f, 1f);
        son.GetComponent<Image>().DOColor(new Color(0.35f, 0.35f, 0.35f), 1f);
    }

    public void OnDetailRepair(string szNameInternal)
    {
    }

    public void OnBuyDetailButton()
    {
    }

    public bool IsNextDialogNeedWait()
    {
        return bBlockDialog;
    }

    public void InitOnButtonAngar()
    {
        // Unlike Init, this only disables the component and creates no characters, so step 4 and
        // OnLight need Init to have run.
        this.enabled = false;
    }
}
