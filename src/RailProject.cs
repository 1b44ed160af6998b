using UnityEngine;

/// <summary>
/// A piece dropped on the grid and waiting to be built; RailProjectManager builds the oldest first.
/// </summary>
public class RailProject : MonoBehaviour
{
    public bool b_isQuarter;
    public int m_rotation;
    public int mceilx;
    public int mceilz;

    void Start()
    {
        enabled = false;
    }

    public void SetPosition(int ceilx, int ceilz, int rotation, bool isQuarter)
    {
        mceilx = ceilx;
        mceilz = ceilz;
        m_rotation = rotation;
        b_isQuarter = isQuarter;
    }

    /// <summary>
    /// The project leaves the table, so its cell is free again.
    /// </summary>
    public void CancelBuildRail()
    {
        ListOfRails.GetInstance().removeProjectRail(this);
        Destroy(gameObject);
    }
}
