/*
 * A single modal confirmation panel. Alert fills in the title, body and button labels, pauses the
 * game by setting the time scale to zero, and starts a fade in. Update drives the fade with
 * unscaled time so it still runs while paused, and copies the running alpha to the panel each
 * frame. OnTick and OnCross act only once the fade in has finished: each restores the saved time
 * scale, starts the fade out and then calls its callback.
 */
using UnityEngine;

public class AlertPanelScript : MonoBehaviour
{
	public enum EState
	{
		Off,
		On,
		FadeOn,
		FadeOff
	}
	public delegate void ButtonCallback();

	public UILabel title;
	public UILabel description;   
	public GameObject tickButton;
	public GameObject crossButton;
	public UILabel tickText;
	public UILabel crossText;
	/// <summary>
	/// The setter is private, so only SetState changes the state, and the panel's active flag and
	/// alpha change with it.
	/// </summary>
	public EState state{get;private set;}
	public float fadeSpeed=1.0f;

	private float alpha;
	private UIPanel myPanel;
	private ButtonCallback crossCallback;
	private ButtonCallback tickCallback;
	private float previousTimeScale;   

	public static AlertPanelScript instance{ get; private set; }

	void Awake ()
	{
		// A second copy destroys its own object, so the first one stays the one reachable through
		// instance.
		if (instance != null) {
			Destroy(this.gameObject);
			return;
		} else {
			instance=this;
		}

		myPanel = GetComponent<UIPanel>();
	}

	void Start ()
	{
		// Set the initial state to off
		SetState(EState.Off);
	}

	void Update ()
	{
		UpdateState();
		myPanel.alpha=alpha;
	}

	private void SetState(EState newState)
	{
		switch(newState)
		{
		case EState.Off:
			// Off deactivates the whole object, so Update stops running until Alert activates it
			// again through FadeOn.
			gameObject.SetActive(false);
			myPanel.alpha=alpha=0;
			break;
		case EState.On:
			gameObject.SetActive(true);
			myPanel.alpha=alpha=1;
			break;
		case EState.FadeOn:
			gameObject.SetActive(true);
			break;
		case EState.FadeOff:
			gameObject.SetActive(true);
			break;
		}
		
		state = newState;
	}
	
	private void UpdateState()
	{       
		switch(state)
		{
		case EState.Off:
			break;
		case EState.On:
			break;
		case  EState.FadeOn:
			// Unscaled time is needed because Alert has set timeScale to zero. For example, a
			// fadeSpeed of 1 fades in about one second, and 2 in about half a second.
			alpha+=Time.unscaledDeltaTime*fadeSpeed;
			if(alpha>=1)
			{
				SetState(EState.On);
			}
			break;
		case EState.FadeOff:
			alpha-=Time.unscaledDeltaTime*fadeSpeed;
			if(alpha<=0)
			{
				SetState(EState.Off);
			}
			break;
		}
	} 

	public void Alert(string titleText, string descriptionText, ButtonCallback tickCallbackIn, ButtonCallback crossCallbackIn, string tickString, string crossString)
	{
		title.text=titleText;
		description.text=descriptionText;

		title.gameObject.SetActive(true);
		description.gameObject.SetActive(true);
		
		// A button is shown only when it has a callback.
		tickButton.SetActive(tickCallbackIn!=null);
		crossButton.SetActive(crossCallbackIn!=null);

		tickCallback=tickCallbackIn;
		crossCallback=crossCallbackIn;
		
		previousTimeScale=Time.timeScale;
		Time.timeScale=0;

		// Null or empty label strings fall back to Yes and No.
		tickText.text=string.IsNullOrEmpty(tickString)?"Yes":tickString;
		crossText.text=string.IsNullOrEmpty(crossString)?"No":crossString;

		SetState(EState.FadeOn);
	}

	public void OnTick()
	{
		if(state==EState.On)
		{
			// Time is restored and the fade-off set before the callback, so the callback can change
			// timeScale or open a follow-up alert without being overwritten.
			Time.timeScale=previousTimeScale;
			SetState(EState.FadeOff);
			if(tickCallback!=null)
			{
				tickCallback();
			}
		}
	}

	public void OnCross()
	{
		if(state==EState.On)
		{
			Time.timeScale=previousTimeScale;
			SetState(EState.FadeOff);
			if(crossCallback!=null)
			{
				crossCallback();
			}
		}
	}  


}
