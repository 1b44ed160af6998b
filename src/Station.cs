/*
 * Shows a waiting-train counter on a city's station house and fines the player while trains wait.
 * The first call to appendBisyTrain shows objectBisy and starts a fine every 10 seconds.
 * removeBisyTrain stops the fine and hides the marker once the count drops back to zero. Each fine
 * takes iCountBisy from GameMoney and replays a tween of the "-$N.000" text. SetRotation must run
 * after placement, because it sets the text offsets that the tween captures when it is built on
 * the first fine.
 */
using DG.Tweening;
using UnityEngine;

public class Station : MonoBehaviour {
    public TextMesh textCount;
    public GameObject objectBisy;
    public int iCountBisy;
    public TextMesh textMinusMoney;
    /// <summary>
    /// Relative Z travel of the fine text, set by SetRotation: -10 when the station's z is above
    /// 50, otherwise 10.
    /// </summary>
    private int posTextMinusTo;
    /// <summary>
    /// Relative rise of the fine text; SetRotation lowers it to -5 for stations at x of 150 or
    /// more.
    /// </summary>
    private int posTextMinusToY = 10;
    /// <summary>
    /// Built on the first fine and kept; SetAutoKill(false) lets Restart replay it later.
    /// </summary>
    private Sequence seq;

    // Use this for initialization
    void Start() {
        // The class has no per-frame method and acts only when called or through its repeating
        // invoke.
        enabled = false;
    }

    public void SetRotation() {
        // station's tube rotate
        objectBisy.transform.Rotate(0, -transform.eulerAngles.y, 0);
        Vector3 position = transform.position;
        if (position.z >= 101) {
            // Enumerating the returned Transform visits the direct children of objectBisy, and
            // each one moves 4 units along its own x axis.
            foreach (Transform child in objectBisy.GetComponentInChildren<Transform>())
                child.Translate(4, 0, 0);
            textMinusMoney.transform.Translate(4, 0, 0);
        }

        posTextMinusTo = position.z > 50 ? -10 : 10;
        
        if (position.x >= 168) {
            foreach (Transform child in objectBisy.GetComponentInChildren<Transform>())
                child.Translate(0, 0, -22);
            textMinusMoney.transform.Translate(0, 0, -22);
        }

        // A station at x of 168 or more also meets this test, so it gets both the -22 z shift and
        // the drop of 3.
        if (position.x >= 150) {
            posTextMinusToY = -5;
            textMinusMoney.transform.Translate(0, -3, 0);            
        }
    }

    private void InitSequence() {
        // Z and Y moves run from 0 s for 2 s; the fade to transparent white starts at 1 s and
        // lasts 1 s.
        seq = DOTween.Sequence()
            .Append(textMinusMoney.transform.DOMoveZ(posTextMinusTo, 2).SetRelative())
            .Insert(0, textMinusMoney.transform.DOMoveY(posTextMinusToY, 2).SetRelative().SetEase(Ease.OutCubic))
            .Insert(1, DOTween.To(() => textMinusMoney.color, x => textMinusMoney.color = x, new Color32(0xff, 0xff, 0xff, 0x00), 1))
            .SetAutoKill(false)
            .OnPlay(() => {
                textMinusMoney.gameObject.SetActive(true);
            })
            .OnComplete(() => {
                textMinusMoney.gameObject.SetActive(false);
            })
            .Pause();
    }
    
    public void appendBisyTrain() {
        appendBisyTrain(1);
    }
    
    public void appendBisyTrain(int count) {
        // The timer starts only on the change from zero, so later calls do not stack invokes; the
        // first fine comes 10 s later.
        if (iCountBisy == 0)
        {
            objectBisy.SetActive(true);
            InvokeRepeating("FineForBisyTrains", 10, 10);
        }

        iCountBisy += count;
        textCount.text = "x" + iCountBisy;
    }

    public void removeBisyTrain() {
        iCountBisy -= 1;
        textCount.text = "x" + iCountBisy;
        if (iCountBisy == 0) {
            CancelInvoke("FineForBisyTrains");
            objectBisy.SetActive(false);
        }
    }

    private void FineForBisyTrains() {
        if (iCountBisy > 0) {
            GameMoney.GetInstance().IncrementMoney(-iCountBisy);
            // With 3 waiting trains, money drops by 3 and the text reads "-$3.000".
            textMinusMoney.text = string.Format("-${0}.000", iCountBisy);
            if (seq == null)
                InitSequence();
            // Restart(true) replays from the start and fires OnPlay, which shows the text again.
            seq.Restart(true);
        }
    }
}
