/*
 * Plays a sequence of colour fades on a UI Text or, failing that, on the renderer material's
 * "_Colour" property. Play starts at stage 0 from the current colour. Each stage lerps to
 * colours[stage] over durations[stage] seconds, and the next stage starts from wherever the colour
 * ended. After the last stage, or on Stop, the colour snaps back to the one read in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColourAnimatorScript : MonoBehaviour
{
	private enum EState
	{
		Idle,
		Play,
	};
	/// <summary>
	/// Read pairwise by stage index; the number of stages comes from durations.
	/// </summary>
	public float[] durations;
	public Color[] colours;

	private Color initialColour;
	private EState state;
	private float time;
	private int stage;
	private Color stageStartColour;
	private Text textColour;
	private Material material;

	void Awake ()
	{
		textColour=GetComponent<Text>();
		if(!textColour)
		{
			Renderer tempRenderer=GetComponent<Renderer>();
			
			if(tempRenderer)
			{
				material=tempRenderer.material;
			}
		}
		
		initialColour=GetColour();
	}
	
	void Start ()
	{
	}
	
	void Update ()
	{
		UpdateState();
	}
	
	private void SetState(EState newState)
	{
		switch(newState)
		{
		case EState.Idle:
			SetColour(initialColour);
			break;
		case EState.Play:
			time=0;
			stage=0;
			stageStartColour=GetColour();
			break;
		}
		
		state = newState;
	}
	
	private void UpdateState()
	{
		switch(state)
		{
		case EState.Play:
			UpdatePlay();			
			break;
		}
	}     
	
	private void UpdatePlay()
	{
		time+=Time.deltaTime;
		
		float t=1;
		// A zero or negative duration jumps straight to the target colour in one frame.
		if(durations[stage]>0)
		{
			t=Mathf.Clamp(time/durations[stage],0,1); 
		}
		
		SetColour(Color.Lerp (stageStartColour, colours[stage], t)); 
		
		if(t>=1)
		{
			stage++;
			if(stage<durations.Length)
			{
				stageStartColour=GetColour();
				time=0;
			}
			else
			{
				SetState(EState.Idle);
			}
		}
	}	
	
	private void SetColour(Color newColor)
	{
		if(textColour)
		{
			textColour.color=newColor;
		}
		else if(material)
		{
			material.SetColor ("_Colour", newColor);
		} 
	}
	
	private Color GetColour()
	{
		if(textColour)
		{
			return textColour.color;
		}
		else if(material)
		{
			return material.GetColor("_Colour");
		}
		
		// With neither a Text nor a material, this returns white and SetColour changes nothing.
		return Color.white;
	}
	
	public void Play()
	{
		SetState(EState.Play);
	}
	
	public void Stop()
	{
		SetState(EState.Idle);
	}	
}
