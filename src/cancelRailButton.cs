/*
 * Clicking this object cancels the rail being built on the parent's RailProject.
 */
using UnityEngine;

public class cancelRailButton : MonoBehaviour
{
    void Start()
    {

    }

    private void OnMouseDown()
    {
        transform.parent.GetComponent<RailProject>().CancelBuildRail();
    }
}
