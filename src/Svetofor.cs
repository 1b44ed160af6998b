/*
 * Clickable traffic light: each click flips isGreen, which Rail reads to stop trains, and shows
 * the matching lamp.
 */
using UnityEngine;

public class Svetofor : MonoBehaviour
{
    public bool isGreen = true;
    public Transform red;
    public Transform green;

    void Start()
    {
        enabled = false;
    }

    private void CacheMaterials()
    {
        green = transform.Find("traffLite/green");
        red = transform.Find("traffLite/red");
    }

    private void OnMouseDown()
    {
        // The lamp children are looked up on the first click.
        if (green == null)
            CacheMaterials();
        SwitchStatus();
    }

    public void SwitchStatus()
    {
        isGreen = !isGreen;
        red.gameObject.SetActive(!isGreen);
        green.gameObject.SetActive(isGreen);
    }
}
