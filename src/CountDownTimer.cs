/*
 * Shows the time left until the next spin, counted from GameConstants.LastSpinTime plus
 * maxSpinHours, and keeps SpinButton disabled until it runs out. The time is recomputed every
 * fixed step, and the countdown's parent object is hidden once the wait is over.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CountDownTimer : MonoBehaviour
{
    public Text hoursText;
    public Text minutesText;
    public Text secondsText;

    public Button SpinButton;

    // Start is called before the first frame update
    void Start()
    {        
    }

    void FixedUpdate()
    {
        var timeSpan = GameConstants.LastSpinTime.AddHours(GameConstants.maxSpinHours) - DateTime.Now;
        // Components, not totals, are compared. For example, a last spin at 10:00 with 6 hours and
        // a current time of 14:30 shows 1 : 30 : 0, and the button enables once all three reach
        // zero or below.
        if (timeSpan.Hours <= 0 && timeSpan.Minutes <= 0 && timeSpan.Seconds <= 0)
        {
            SpinButton.enabled = true;
            hoursText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            SpinButton.enabled = false;
            hoursText.transform.parent.gameObject.SetActive(true);
            hoursText.text = timeSpan.Hours + " :";
            minutesText.text = timeSpan.Minutes + " :";
            secondsText.text = timeSpan.Seconds + "";
        }
    }
}
