/*
 * Fades a full-screen black Image between opaque and transparent over timeChange seconds of
 * unscaled time, then reports through IScreenFaderCallback. ToDark and ToLight set the direction,
 * restart the timer and enable the component so that Update runs. Update sets the alpha each
 * frame. When time is up, it snaps to the final alpha, disables itself and calls OnStopFaderDark
 * or OnStopFaderLight. SimplyLight and SimplyDark set the alpha at once without a callback, and
 * ToLightImmidiate does the same and then reports light.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenFader : MonoBehaviour
{
    public float timeChange = 1.0f; 
    int iCurDirection = -1; // 1 - darken -1 - lighten

    Image img;
    Color curColor;
    /// <summary>
    /// Sentinel values: -2 skips the first Update after load, and -1 makes the next Update start
    /// the clock. ToDark and ToLight replace either one with the current time.
    /// </summary>
    float begTime = -2; //-2 mean init -1 - start to count need at zero lags
    public IScreenFaderCallback ScreenFaderCallback;
    // Use this for initialization
    void Start()
    {
        img = GetComponent<Image>();
        curColor = new Color(0, 0, 0, 1);
    }

    public void Init(IScreenFaderCallback callback)
    {
        ScreenFaderCallback = callback;
    }

    public void ToDark()
    {
        //reset the timer
        begTime = Time.unscaledTime;
        enabled = true;
        iCurDirection = 1;
    }

    public void ToLight()
    {
        //reset the timer
        begTime = Time.unscaledTime;
        enabled = true;
        iCurDirection = -1;
    }

    public void SimplyLight()
    {
        curColor.a = 0;
        img.color = curColor;
        enabled = false;
    }

    public void SimplyDark()
    {
        curColor.a = 1;
        img.color = curColor;
        enabled = false;
    }

    public void SimplyCallCallbackDark()
    {
        if (null != ScreenFaderCallback)
        {
            ScreenFaderCallback.OnStopFaderDark();
        }
    }

    public void ToLightImmidiate()
    {
        curColor.a = 0;
        img.color = curColor;
        enabled = false;
        if (null != ScreenFaderCallback)
        {
            ScreenFaderCallback.OnStopFaderLight();
        }
    }

    // Update is called once per frame
    void Update()
    {
		// вот тут беда - в начале значение времени всегда время игры всегда 2 сек
		// время от запуске под картинкой
        if (begTime == -2)
        {
            begTime = -1;
            return;
        }
        if (begTime == -1)
        {
            begTime = Time.unscaledTime;
        }
        // Checked before the alpha formula, so the alpha never leaves 0..1 and the callback fires
        // once, because the component disables itself.
        if (Time.unscaledTime > begTime + timeChange)
        {
            if (iCurDirection > 0)
            {
                curColor.a = 1;
                img.color = curColor;
                enabled = false;
                if (null != ScreenFaderCallback)
                {
                    ScreenFaderCallback.OnStopFaderDark();
                }
            }
            else
            {
                curColor.a = 0;
                img.color = curColor;
                enabled = false;
                if (null != ScreenFaderCallback)
                {
                    ScreenFaderCallback.OnStopFaderLight();
                }
            }
            return;
        }

        // Alpha is elapsed time divided by timeChange, reversed when lightening. For example, with
        // timeChange 1 and 0.25 s elapsed, darkening gives 0.25 and lightening gives 0.75.
        curColor.a = iCurDirection > 0 ? (Time.unscaledTime - begTime) / timeChange : 1 - (Time.unscaledTime - begTime) / timeChange;
        img.color = curColor;
    }
}
