/*
 * Clickable begin-side rail switch that sends clicks to the parent Rail's ClickSwitchBeg and
 * reports 1 while its renderer is visible.
 */
using UnityEngine;

public class SwitchBeg : MonoBehaviour, ISwitch {
    private Rail parentRail;

    // Use this for initialization
    void Start() {
        enabled = false;
    }

    private void OnMouseDown() {
        ClickSwitch();
    }

    public void ClickSwitch() {
        if (parentRail == null)
            parentRail = transform.parent.gameObject.GetComponent<Rail>();
        parentRail.ClickSwitchBeg();
    }

    public int isSwitched() {
        return GetComponent<Renderer>().enabled ? 1 : 0;
    }
}
