using UnityEngine;
using System.Collections.Generic;

// A menu panel made of sliding bars: opening slides the bars of openOrder on one after another,
// closing slides every bar off. Presses are meant to count only while the panel is Open.
public class PanelScript : MonoBehaviour
{
	public enum EState
	{
		Closed,
		Opening,
		Open,
		Closing
	}

	public List<UIBarSliderScript> allBars = new List<UIBarSliderScript>();
	public List<UIBarSliderScript> openOrder = new List<UIBarSliderScript>();

	EState panelState = EState.Closed;

	// Derived panels register their bars before calling this.
	public virtual void Start()
	{
		if(panelState == EState.Closed)
		{
			foreach(UIBarSliderScript bar in allBars)
			{
				bar.SetState(UIBarSliderScript.EState.Offscreen);
			}
		}
	}

	public virtual void Update()
	{
		UpdateState();
	}

	public virtual void Open()
	{
		if(panelState != EState.Open)
		{
			SetState(EState.Opening);
		}
	}

	public virtual void Close()
	{
		if(panelState != EState.Closed)
		{
			SetState(EState.Closing);
		}
	}

	public EState GetPanelState()
	{
		return panelState;
	}

	void SetState(EState newState)
	{
		switch(newState)
		{
		case EState.Closing:
			foreach(UIBarSliderScript bar in allBars)
			{
				bar.SetState(UIBarSliderScript.EState.MovingOffscreen);
			}
			break;
		}

		panelState = newState;
	}

	void UpdateState()
	{
		switch(panelState)
		{
		case EState.Opening:
			// The next bar starts only once the one before it is on screen; hidden bars are skipped.
			foreach(UIBarSliderScript bar in openOrder)
			{
				if(!BarDone(bar, UIBarSliderScript.EState.Onscreen))
				{
					bar.SetState(UIBarSliderScript.EState.MovingOnscreen);
					return;
				}
			}
			SetState(EState.Open);
			break;
		case EState.Closing:
			foreach(UIBarSliderScript bar in allBars)
			{
				if(!BarDone(bar, UIBarSliderScript.EState.Offscreen))
				{
					return;
				}
			}
			SetState(EState.Closed);
			break;
		}
	}

	bool BarDone(UIBarSliderScript bar, UIBarSliderScript.EState target)
	{
		return !bar.gameObject.activeInHierarchy || bar.GetState() == target;
	}
}
