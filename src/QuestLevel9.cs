/*
 * Stages the level 9 quest dialog. Init spawns two portrait prefabs (the lady mirrored), blocks
 * camera rotation and shows the dialog layer at once. QuestManager then calls OnLight when the
 * fade-in ends and OnNextDialog with each new dialog number. Dialog 3 brings the son forward and
 * dims the lady. Dialog 4 slides both aside, hides the layer and frees the camera.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class QuestLevel9 : MonoBehaviour, IQuestLevel
{
    DialogLayer DialogPersonsLayer;
    GameObject son;
    GameObject lady;
    public Image questFullScreenImage;
    /// <summary>
    /// Never assigned in this class, so IsNextDialogNeedWait returns false here.
    /// </summary>
    bool bBlockDialog;

    #region Implement IQuestLevel

    public void Init()
    {
        enabled = false;

        // Needs a "Canvas" object with a DialogPersonsLayer child that carries a DialogLayer.
        DialogPersonsLayer = GameObject.Find("Canvas").transform.Find("DialogPersonsLayer").GetComponent<DialogLayer>();

        son = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogDotweenRight"), DialogPersonsLayer.transform);
        son.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Son");
        son.GetComponentInChildren<Image>().SetNativeSize();
        son.GetComponent<RectTransform>().anchoredPosition = new Vector2(-600f, 200f);

        lady = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogDotweenLeft"), DialogPersonsLayer.transform);
        lady.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/LadyM");
        lady.GetComponentInChildren<Image>().SetNativeSize();
        // A negative x scale mirrors the lady. Her tween in OnNextDialog keeps x at -0.8 so she
        // stays mirrored while shrinking.
        lady.GetComponent<RectTransform>().localScale = new Vector3(-1f, 1f, 1f);
        lady.GetComponent<RectTransform>().anchoredPosition = new Vector2(400f, 200f);

        GameObject.Find("Main Camera").GetComponent<CameraRotateController>().Block();
        DialogPersonsLayer.NeedToShowImediatly();
    }

    public void OnNextDialog(int iNumDialog)
    {
        switch (iNumDialog)
        {
            case 3:
                // The son returns to full size and white, while the lady shrinks to 0.8 and dims
                // to 0.35 grey. This swaps which speaker is highlighted compared with OnLight.
                son.GetComponent<RectTransform>().DOScale(1f, 1f);
                son.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f), 1f);
                lady.GetComponent<RectTransform>().DOScale(new Vector3(-0.8f, 0.8f, 0.8f), 1f);
                lady.GetComponent<Image>().DOColor(new Color(0.35f, 0.35f, 0.35f), 1f);
                break;
            case 4:
                son.GetComponent<RectTransform>().DOAnchorPosX(300f, 1f, false).SetEase(Ease.InOutBack);
                lady.GetComponent<RectTransform>().DOAnchorPosX(-260f, 1f, false).SetEase(Ease.InOutBack);
                DialogPersonsLayer.NeedToHide();
                GameObject.Find("Main Camera").GetComponent<CameraRotateController>().Unblock();
                break;
        }
    }

    void Start()
    {
        enabled = false;
    }

    public void OnLight()
    {
        // Shrinks the son to 0.8 and dims him, the reverse of what dialog 3 does.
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

    /// <summary>
    /// Resuming from a saved level skips Init, so no portraits are spawned and the camera is not
    /// blocked.
    /// </summary>
    public void InitOnButtonAngar()
    {
        enabled = false;
    }

    #endregion
}
