/*
 * Starts a drag on the linked Drag2 when pressed, passing this button's rotation value.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonScript : MonoBehaviour, IPointerDownHandler
{
    public Drag2 xxx;
    public int rotation;
    void Start()
    {

    }
    public void OnPointerDown(PointerEventData eventData)
    {
        xxx.StartDrag(rotation);
    }
}
