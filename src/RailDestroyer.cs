using UnityEngine;

/// <summary>
/// The rail-removal mode: ButtonDestroyRails toggles it, a click on a rail's catcher selects that
/// rail, and the dialog's OK removes it. Rails held by a train or a crash site stay.
/// </summary>
public class RailDestroyer : MonoBehaviour
{
    /// <summary>
    /// While true the player's clicks on rails are ignored (the tutorial drives the mode).
    /// </summary>
    public bool bBlock;
    public startup st;
    public Material materialSelected;
    private GameObject dialogDestroy;
    private bool bModeOn;
    private Rail selectedRail;
    private Material selectedRailMaterial;

    void Start()
    {
        dialogDestroy = transform.Find("DialogDestroy").gameObject;
        dialogDestroy.SetActive(false);
    }

    /// <summary>
    /// ButtonDestroyRails's onClick.
    /// </summary>
    public void OnClickButtonDestroyRails()
    {
        SetMode(!bModeOn);
    }

    void SetMode(bool bOn)
    {
        bModeOn = bOn;
        // City rails keep no catcher (Rail.SetRailcatcher checks the colour).
        foreach (Transform t in st.RailsContainer)
        {
            Rail rail = t.GetComponent<Rail>();
            if (rail != null)
                rail.SetRailcatcher(bOn);
        }
        if (!bOn)
            DropSelection();
    }

    void Update()
    {
        if (!bModeOn || bBlock || !Input.GetMouseButtonDown(0))
            return;
        RaycastHit hit;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit) && hit.transform.parent != null)
        {
            Rail rail = hit.transform.parent.GetComponent<Rail>();
            if (rail != null && rail.railCatcher == hit.collider.gameObject)
                SetRailSelected(rail);
        }
    }

    public void SetRailSelected(Rail rail)
    {
        if (selectedRail != rail)
        {
            if (selectedRail != null)
                selectedRail.SetRailSelected(selectedRailMaterial);
            selectedRail = rail;
            selectedRailMaterial = rail.transform.Find("loftMain/Substrate").GetComponent<Renderer>().material;
            rail.SetRailSelected(materialSelected);
        }
        dialogDestroy.transform.position = rail.transform.position;
        dialogDestroy.SetActive(true);
    }

    void DropSelection()
    {
        if (selectedRail != null)
            selectedRail.SetRailSelected(selectedRailMaterial);
        selectedRail = null;
        dialogDestroy.SetActive(false);
    }

    /// <summary>
    /// "OK" removes the selected rail; any other button drops the selection.
    /// </summary>
    public void OnClickDialogButton(string button)
    {
        if (button == "OK" && selectedRail != null && RemoveRail(selectedRail))
            selectedRail = null;
        DropSelection();
    }

    /// <summary>
    /// Returns true when Escape was used to leave the mode.
    /// </summary>
    public bool PressEsc()
    {
        if (!bModeOn)
            return false;
        SetMode(false);
        return true;
    }

    public void ExternalDestroyRail(Rail rail)
    {
        RemoveRail(rail);
    }

    /// <summary>
    /// Each neighbour lets go of the rail: one with two links at that joint keeps the other, one
    /// with only this link gets its buffer stop. Then the signals at its end points follow.
    /// </summary>
    bool RemoveRail(Rail rail)
    {
        if (rail.m_iCountBlockedTrains > 0)
            return false;
        foreach (IRailForMovement n in new[] { rail.beg1, rail.beg2, rail.end1, rail.end2 })
        {
            Rail neighbour = (Rail)n;
            if (neighbour == null)
                continue;
            bool atBeg = neighbour.beg1 == (IRailForMovement)rail || neighbour.beg2 == (IRailForMovement)rail;
            if (atBeg ? neighbour.beg2 != null : neighbour.end2 != null)
                neighbour.ClearRail1to2(rail);
            else
                neighbour.SetSwitcherOffAndPutBreak(rail);
        }
        ListOfRails.GetInstance().RemoveRail(rail);
        ListOfRails.GetInstance().AppendOrRemoveSvetofor(rail);
        Destroy(rail.gameObject);
        return true;
    }
}
