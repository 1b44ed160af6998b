/*
 * Clickable end-side rail switch that sends clicks to the parent Rail's ClickSwitchEnd and reports
 * 2 while its renderer is visible.
 */
using UnityEngine;

public class SwitchEnd : MonoBehaviour, ISwitch {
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
        parentRail.ClickSwitchEnd();
    }

    public int isSwitched() {
        return GetComponent<Renderer>().enabled ? 2 : 0;
    }
}
