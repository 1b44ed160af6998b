using UnityEngine;

public class Svetofor : MonoBehaviour
{
    public bool isGreen;
    public Transform red;
    public Transform green;

    void Start()
    {
        enabled = false;
    }

    /// <summary>
    /// Toggles the signal. The red and green objects always show the opposite states of each other.
    /// </summary>
    public void SwitchStatus()
    {
        isGreen = !isGreen;
        red.gameObject.SetActive(!isGreen);
        green.gameObject.SetActive(isGreen);
    }
}
