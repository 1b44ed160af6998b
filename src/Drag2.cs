/*
 * Drags a ghost rail piece over a diagonal grid with the mouse and, on release, places a rail
 * project at the chosen cell. StartDrag sets the rotation and the allowed cell bounds. While the
 * button is held, Update calls dragMouse, which projects the cursor onto a horizontal plane,
 * converts it to fractional cell coordinates, snaps it to a valid cell and tweens the ghost there.
 * The ghost is tinted when ListOfRails refuses the cell. On release, the cell is checked again,
 * the project is built if allowed, and the ghost is parked away from the board.
 */
using UnityEngine;
using DG.Tweening;

public class Drag2 : MonoBehaviour {
    public GameObject prefabRailProject;
    public RailProjectManager railProjectManager;

    float width_panel;

    public bool bMove;
    public bool isQuarter;
    private Vector3 dis;
    int m_rotation;

    static Plane XZPlane = new Plane(Vector3.up, new Vector3(0, 1.0889006f, 0));
    /// <summary>
    /// −10 lies below every bounds range set in StartDrag, so the first snapped cell of a drag
    /// always counts as a change.
    /// </summary>
    private int ceilz = -10;
    private int ceilx = -10;
    private int ceilxnew;
    private int ceilznew;

    float minX, maxX, minZ, maxZ;

    public GameObject panel1;
    public GameObject panel2;

    bool bAllowed = true;
    private bool bExited;

    private Tween movingTween;
    public static float GetZFromCeilNum(int inCeilz)
    {
        // Gives cell centres in world space: cell 3 gives 3·14.14 − 1.91 = 40.51 on x and 3·14.14
        // − 6.56 = 35.86 on z.
        return inCeilz * 14.14f - 6.56f;
    }
    public static float GetXFromCeilNum(int inCeilx)
    {
        return inCeilx * 14.14f - 1.91f;
    }

    // Use this for initialization
    void Start () {
        // width_panel is the right interface panel's width converted to screen pixels by the
        // canvas scale factor.
        width_panel = GameObject.Find("PanelInterfaceRight").GetComponent<RectTransform>().sizeDelta.x * GameObject.Find("Canvas").GetComponent<Canvas>().scaleFactor;
    }
	
	// Update is called once per frame
	void Update () {
        if (Input.GetMouseButton(0))
        {
            if (bMove)
            {
                dragMouse();
            }
        }
        else
        {
            if (bMove)
            {
                Vector3 mouse = Input.mousePosition;

                bMove = false;
                // A drop counts only between the two side margins of width_panel pixels; dropping
                // over a panel places nothing.
                if (mouse.x > width_panel && mouse.x < Screen.width - width_panel)
                {
                    // The cell is re-checked here instead of relying on bAllowed.
                    if (ListOfRails.GetInstance().CheckAppendRail2(ceilx, ceilz, m_rotation, isQuarter))
                    {
                        //если валидное значение строим проект рельсы
                        RailProject rail = Instantiate(prefabRailProject, transform.position, Quaternion.Euler(0, m_rotation, 0)).gameObject.GetComponent<RailProject>();
                        rail.SetPosition(ceilx, ceilz, m_rotation, isQuarter);

                        ListOfRails.GetInstance().AppendRailProject(rail, ceilx, ceilz, m_rotation, isQuarter);
                        railProjectManager.enabled = true;
                    }
                }
                // Resets for the next drag: the move tween stops, the ghost is parked at (−200,
                // −200), the cell returns to −10, and the panels are hidden.
                if (movingTween != null) movingTween.Kill();
                dis = new Vector3(-200, 0.08890057f, -200);
                ceilz = -10;
                ceilx = -10;
                transform.position = dis;
                panel1.SetActive(false);
                panel2.SetActive(false);
                bExited = false;
            }
        }
    }

    public void StartDrag( int rotation)
    {
        bMove = true;
        m_rotation = rotation;
        // Bounds are cell ranges per rotation; a rotation not listed here keeps the previous
        // bounds.
        if (isQuarter)
        {
            switch (m_rotation)
            {
                case 45:
                    minX = 2;
                    maxX = 13;
                    minZ = 2;
                    maxZ = 6;
                    break;
                case 135:
                    minX = 2;
                    maxX = 11;
                    minZ = 0;
                    maxZ = 6;
                    break;
                case 225:
                    minX = 0;
                    maxX = 11;
                    minZ = 2;
                    maxZ = 6;
                    break;
                case 315:
                    minX = 2;
                    maxX = 11;
                    minZ = 2;
                    maxZ = 8;
                    break;
            }
        }
        else
        {
            switch (m_rotation)
            {
                case 45:
                    minX = 2;
                    maxX = 12;
                    minZ = 2;
                    maxZ = 7;
                    break;
                case 315:
                    minX = 1;
                    maxX = 11;
                    minZ = 2;
                    maxZ = 7;
                    break;
            }
        }

        transform.rotation = Quaternion.Euler(0, m_rotation, 0);
    }

    void dragMouse()
    {
        // The side panels are shown once per drag, the first time the cursor moves left of the
        // right panel.
        if (!bExited)
        {
            if (Input.mousePosition.x < Screen.width - width_panel)
            {
                panel1.SetActive(true);
                panel2.SetActive(true);
                bExited = true;
            }
        }
        Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        float distance;
        // The cursor ray is intersected with XZPlane. Each rotation then shifts the hit point and
        // divides it by 14.14 into fractional cell units.
        XZPlane.Raycast(mouseRay, out distance);
        Vector3 point = mouseRay.GetPoint(distance);

        if (isQuarter)
        {
            switch (m_rotation)
            {
                case 45:
                    dis = new Vector3((point.x + 18) / 14.14f, 1.0889006f, (point.z + 16.56f) / 14.14f);
                    break;
                case 135:
                    dis = new Vector3((point.x + 1.91f) / 14.14f, 1.0889006f, (point.z + 0) / 14.14f);
                    break;
                case 225:
                    dis = new Vector3((point.x - 14.23f) / 14.14f, 1.0889006f, (point.z + 16.56f) / 14.14f);
                    break;
                case 315:
                    dis = new Vector3((point.x + 1.91f) / 14.14f, 1.0889006f, (point.z + 34.0f) / 14.14f);
                    break;
            }
        }
        else
        {
            switch (m_rotation)
            {
                case 45:
                    dis = new Vector3((point.x + 7) / 14.14f, 1.0889006f, (point.z + 24.0f) / 14.14f);
                    break;
                case 315:
                    dis = new Vector3((point.x - 7) / 14.14f, 1.0889006f, (point.z + 24.0f) / 14.14f);
                    break;
            }
        }

        // Clamping keeps the snapped cell inside [min, max]; the 0.01 margin stops Floor and Ceil
        // from stepping past a bound.
        dis.x = Mathf.Min(maxX-0.01f, Mathf.Max(minX + 0.01f, dis.x));
        dis.z = Mathf.Min(maxZ-0.01f, Mathf.Max(minZ + 0.01f, dis.z));
        // Valid cells have x and z of different parity; on a square whose floors share a parity
        // the anti-diagonal corners are tested, otherwise the main diagonal ones, and the nearer
        // by Manhattan distance wins.
        if (Mathf.Floor(dis.x) % 2 == Mathf.Floor(dis.z) % 2)
        {
            // For dis (3.3, 5.6), the floors 3 and 5 are both odd. This compares 0.3 + 0.4 = 0.7
            // against 0.7 + 0.6 = 1.3 and picks cell (3, 6).
            if ((dis.x - Mathf.Floor(dis.x)) + (Mathf.Ceil(dis.z) - dis.z) <= (Mathf.Ceil(dis.x) - dis.x) + (dis.z - Mathf.Floor(dis.z)))
            {
                ceilxnew = Mathf.FloorToInt(dis.x);
                ceilznew = Mathf.CeilToInt(dis.z);
            }
            else
            {
                ceilxnew = Mathf.CeilToInt(dis.x);
                ceilznew = Mathf.FloorToInt(dis.z);
            }
        }
        else
        {
            if ((dis.x - Mathf.Floor(dis.x)) + (dis.z - Mathf.Floor(dis.z)) <= (Mathf.Ceil(dis.x) - dis.x) + (Mathf.Ceil(dis.z) - dis.z))
            {
                ceilxnew = Mathf.FloorToInt(dis.x);
                ceilznew = Mathf.FloorToInt(dis.z);
            }
            else
            {
                ceilxnew = Mathf.CeilToInt(dis.x);
                ceilznew = Mathf.CeilToInt(dis.z);
            }
        }

        // Work is done only when the snapped cell changes. Validity is rechecked, and the ghost
        // tweens to the cell centre over 0.1 s, independent of Time.timeScale because of
        // SetUpdate(true).
        if (ceilznew != ceilz || ceilxnew != ceilx)
        {
            ceilx = ceilxnew;
            ceilz = ceilznew;
            CheckAllowed();
            dis.x = GetXFromCeilNum(ceilx);
            dis.z = GetZFromCeilNum(ceilz);
            if (movingTween != null) movingTween.Kill();
            movingTween = transform.DOMove(dis, 0.1f).SetUpdate(true);
        }
    }

    private static Color clrAllow = new Color(1, 1, 1, 1);
    private static Color clrDisallow = new Color(0.5f, 0, 0, 1);
    private Material materialObj;
    void CheckAllowed()
    {
        // The tint changes only when validity flips. bAllowed starts true, so the first change is
        // to dark red.
        if (bAllowed != ListOfRails.GetInstance().CheckAppendRail2(ceilx, ceilz, m_rotation, isQuarter))
        {
            bAllowed = !bAllowed;

            // The child "rail" material is fetched once and reused. Renderer.material gives this
            // object its own copy, so the tint does not reach other objects.
            if (materialObj == null)
                materialObj = transform.Find("rail").GetComponent<Renderer>().material;

            materialObj.DOColor(bAllowed ? clrAllow : clrDisallow, 0.2f);
        }
    }
}
