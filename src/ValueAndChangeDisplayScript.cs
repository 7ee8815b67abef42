/*
 * Shows a number and briefly slides in a signed change label whenever the number changes. The
 * timer counts real time only while the change bar is fully on screen, then sends it away.
 */
using UnityEngine;

public class ValueAndChangeDisplayScript : MonoBehaviour
{
    public GameObject valueObject;
    public UILabel valueLabel;
    public UIBarSliderScript changeObject;
    public UILabel changeLabel;
    public UILabel changeInfoLabel;
    public float changeDisplayTime = 1;

    int value;
    float timer;

	// Use this for initialization
	void Start ()
    {
        changeObject.SetState(UIBarSliderScript.EState.Offscreen);
	}
	
	// Update is called once per frame
	void Update ()
    {
	    if (changeObject.GetState() == UIBarSliderScript.EState.Onscreen)
        {
            // Unscaled time keeps the display's timing the same when the game's time scale is
            // slowed.
            timer -= Time.unscaledDeltaTime;
            if (timer <= 0)
            {
                changeObject.SetState(UIBarSliderScript.EState.MovingOffscreen);
            }
        }
	}

    public void SetValue (int valueIn)
    {
        // Sets the value without showing any change.
        value = valueIn;
        valueLabel.text = value.ToString();
    }

    public void UpdateValue (int valueIn, string awardText = "", bool instantChangeDisplay = false)
    {
        // Equal values are ignored, so a change of zero is never shown; for example 10 to 7 shows
        // "-3".
        if (value != valueIn)
        {
            int change = valueIn - value;
            value = valueIn;
            valueLabel.text = value.ToString();
            changeLabel.text = ((change > 0) ? "+" : "-") + Mathf.Abs(change);
            changeInfoLabel.text = awardText;
            timer = changeDisplayTime;

            // Instant display skips the slide, but the timer starts the same way, once the bar is
            // on screen.
            if (instantChangeDisplay)
            {
                changeObject.SetState(UIBarSliderScript.EState.Onscreen);
            }
            else
            {
                changeObject.SetState(UIBarSliderScript.EState.MovingOnscreen);
            }
        }
    }
}
