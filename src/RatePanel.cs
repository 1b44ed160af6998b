using UnityEngine;

/// <summary>
/// The rate prompt that MainCameraScript shows over the paused game.
/// </summary>
public class RatePanel : MonoBehaviour
{
    private MainCameraScript mainCameraScript;

    public void Init(MainCameraScript inMainCameraScript)
    {
        mainCameraScript = inMainCameraScript;
    }

    public void OnClickRate()
    {
        mainCameraScript.OnAppRatting();
        Destroy(gameObject);
    }

    public void OnClickLater()
    {
        Time.timeScale = mainCameraScript.currentTimeScale;
        Destroy(gameObject);
    }
}
