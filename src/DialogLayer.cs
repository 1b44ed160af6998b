/*
 * Shows and hides the dark dialog backdrop by fading the image with DOTween over one second, or
 * setting it at once, to black at alpha 122 of 255. Hiding fades alpha to zero but leaves the
 * object active.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class DialogLayer : MonoBehaviour {

    public Image imgBackDialog;
    void Start()
    {
        this.enabled = false;
    }

    public void NeedToShow()
    {
        gameObject.SetActive(true);
        imgBackDialog.DOColor(new Color32(0, 0,0, 122), 1f);
    }

    public void NeedToShowImediatly()
    {
        gameObject.SetActive(true);
        imgBackDialog.color = new Color32(0, 0, 0, 122);
    }

    public void NeedToHide()
    {
        imgBackDialog.DOColor(new Color32(0, 0, 0, 0), 1f);
    }

}
