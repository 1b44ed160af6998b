/*
 * Keeps a repair button in step with whether the city picked by the train colour clr is busy.
 * While the city is busy, a busy overlay shows and the button is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonOneCityRepair : MonoBehaviour
{
    private GameObject PanelBisy;
    private Button btn;

    public LocomotiveScript.ColorOfTrain clr;

    // Start is called before the first frame update
    void Start()
    {
        PanelBisy = transform.Find("PanelBisy").gameObject;
        btn = GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
        // Acts only when the busy state and the button disagree, so each change is applied once.
        if(ListOfCities.GetInstance().CityIsBisy(clr) && btn.interactable)
        {
            PanelBisy.SetActive(true);
            btn.interactable = false;
        }
        else if (!ListOfCities.GetInstance().CityIsBisy(clr) && !btn.interactable)
        {
            PanelBisy.SetActive(false);
            btn.interactable = true;
        }
    }
}
