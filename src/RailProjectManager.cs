using UnityEngine;

/// <summary>
/// Builds the waiting projects one by one, the oldest first, each after buildTime seconds of game
/// time; Drag2 enables it and it disables itself when none is left.
/// </summary>
public class RailProjectManager : MonoBehaviour
{
    public startup st;
    public float buildTime = 1.0f;
    private RailProject building;
    private float whenBuilt;

    void Update()
    {
        RailProject project = ListOfRails.GetInstance().GetFirstProjectRail();
        if (project == null)
        {
            enabled = false;
            return;
        }
        // A cancelled project counts as gone, so the next one starts its own build time.
        if (project != building)
        {
            building = project;
            whenBuilt = Time.time + buildTime;
        }
        if (Time.time < whenBuilt)
            return;

        ListOfRails.GetInstance().removeProjectRail(project);
        Destroy(project.gameObject);
        // The rail exists before the start is told, and is finished (Optimize) only after it.
        Rail rail = (Rail)st.AppendRail(project.mceilx, project.mceilz, project.m_rotation, project.b_isQuarter, false);
        ListOfRails.GetInstance().NotifyRailStartBuild(project.mceilx, project.mceilz, project.m_rotation, project.b_isQuarter);
        rail.Optimize();
    }
}
