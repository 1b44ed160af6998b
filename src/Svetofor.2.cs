using UnityEngine;

/// <summary>
/// Clickable signal; each click flips between green and red.
/// </summary>
public class Svetofor : MonoBehaviour {
    private GameObject red, green;
    public bool isGreen = true;

    void Start() {
        enabled = false;
    }

    private void CacheMaterials() {
        green = transform.Find("traffLite/green").gameObject;
        red = transform.Find("traffLite/red").gameObject;
    }

    private void OnMouseDown() {
        // Child lights are looked up on first click rather than in Start.
        if (green == null)
            CacheMaterials();
        isGreen = !isGreen;
        green.SetActive(isGreen);
        red.SetActive(!isGreen);
    }
}
