/*
 * Runs the first quest scene. Init loads sprites into two full-screen images and creates father,
 * son and henry from dialog prefabs under the dialog layer, and OnNextDialog then plays Animator
 * triggers for dialog steps 1 to 5. Init must run before any step, since the characters only exist
 * after it. Step 1 zooms and fades the house image and sets bBlockDialog, which
 * IsNextDialogNeedWait reports, until that animation ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class QuestLevel1 : MonoBehaviour, IQuestLevel {

    DialogLayer DialogPersonsLayer;

    GameObject father, son, henry;
    public Image imageInternalHome,imageExternalHouse;
    bool bBlockDialog;
    // Use this for initialization
    void Start()
    {
        this.enabled = false;
    }

    public void Init()
    {
        this.enabled = false;
        // Transform.Find is used for the layer because it can locate an inactive child, which
        // GameObject.Find cannot.
        DialogPersonsLayer = GameObject.Find("Canvas").transform.Find("DialogPersonsLayer").GetComponent<DialogLayer>();
        imageInternalHome = GameObject.Find("QuestFullScreenImage").GetComponent<Image>();
        imageInternalHome.overrideSprite = Resources.Load<Sprite>("questImages/level1.2");
        // Aspect ratios are set per sprite so the fitter keeps each image's proportions.
        imageInternalHome.GetComponent<AspectRatioFitter>().aspectRatio = 1.87265f;



        imageExternalHouse = GameObject.Find("QuestFullScreenImage2").GetComponent<Image>();
        imageExternalHouse.overrideSprite = Resources.Load<Sprite>("questImages/level1.1");
        imageExternalHouse.GetComponent<AspectRatioFitter>().aspectRatio = 1.499f;
        // Opaque white shows the sprite unchanged; step 1 later fades this image to transparent.
        imageExternalHouse.color = new Color(1,1,1,1);

        father = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogLeft"), DialogPersonsLayer.transform);
        father.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Father");
        father.GetComponentInChildren<Image>().SetNativeSize();
        son = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogRight"), DialogPersonsLayer.transform);
        son.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Son");
        son.GetComponentInChildren<Image>().SetNativeSize();
        henry = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogRight"), DialogPersonsLayer.transform);
        henry.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Henry");
        henry.GetComponentInChildren<Image>().SetNativeSize();
        Vector2 v = henry.GetComponent<RectTransform>().anchoredPosition;
        // henry starts 350 units left of the right-side prefab position and stays hidden until
        // step 3.
        v.x -= 350f;
        henry.GetComponent<RectTransform>().anchoredPosition = v;
        henry.gameObject.SetActive(false);
    }

    public void OnNextDialog(int iNumDialog)
    {
        // Step numbers not handled in the switch do nothing.
        switch (iNumDialog)
        {
            case 1:
                {
                    DialogPersonsLayer.NeedToShow();
                    // Trigger names must exist in the prefab's Animator controller for the
                    // transitions to play.
                    father.GetComponent<Animator>().SetTrigger("LeftToRight");
                    son.GetComponent<Animator>().SetTrigger("RightToLeft");
                    Sequence mySequence = DOTween.Sequence();
                    bBlockDialog = true;
                    // The zoom to 2x runs 2 seconds, and the fade starts at 0.5 seconds and lasts
                    // 1.5, so both end together at 2 seconds, when the callback lifts the block.
                    mySequence.Append(imageExternalHouse.transform.DOScale(new Vector3(2f, 2f, 2f), 2f)).Insert(0.5f,imageExternalHouse.DOColor(new Color(1f, 1f, 1f, 0f), 1.5f)).AppendCallback(delegate (){ bBlockDialog = false;});

                }
                break;
            case 2:
                {
                    father.GetComponent<Animator>().SetTrigger("FromDefaultToSpeak");
                    son.GetComponent<Animator>().SetTrigger("FromDefaultToSilence");
                }
                break;
            case 3:
                {
                    henry.gameObject.SetActive(true);
                    henry.GetComponent<Animator>().SetTrigger("RightToLeft");
                }
                break;
            case 4:
                {
                    father.GetComponent<Animator>().SetTrigger("FromSpeakToSilence");
                    son.GetComponent<Animator>().SetTrigger("FromSilenceToSpeak");
                    Vector2 v = henry.GetComponent<RectTransform>().anchoredPosition;
                    // henry jumps 1050 units right before his exit trigger plays.
                    v.x += 1050f;
                    henry.GetComponent<RectTransform>().anchoredPosition = v;
                    henry.GetComponent<Animator>().SetTrigger("LeftToRightAndFinish");
                }
                break;
            case 5:
                {
                    father.GetComponent<Animator>().SetTrigger("FromSilenceToDefault");
                    son.GetComponent<Animator>().SetTrigger("FromSpeakToDefault");

                }
                break;
        }
    }

    public void OnLight()
    {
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
        // Reruns the whole setup, which instantiates another set of characters on each call.
        Init();
    }
}
