/*
 * Animates localScale through a series of stages. Stage i interpolates from the scale reached at
 * the end of the previous stage to scales[i] over durations[i] seconds. After the last stage it
 * either restarts from the initial scale when looping or returns to the initial scale and goes
 * idle. The stage count comes from durations, so scales must have at least as many entries.
 */
using UnityEngine;

public class ScaleAnimatorScript : MonoBehaviour
{
	public float[] durations;
	public Vector3[] scales;

	public bool playOnAwake;

	public bool loop;

	private Vector3 initialScale;

	private enum EState
	{
		Idle,
		Play
	}

	private EState state = EState.Idle;

	private float time;
	private int stage;
	private Vector3 stageStartScale;

	void Awake()
	{
		// Captured once in Awake. Every play starts from this scale, and stopping restores it.
		initialScale = transform.localScale;

		if( playOnAwake == true )
		{
			SetState( EState.Play );
		}
	}

	void Start()
	{
	}
	
	void Update()
	{
		UpdateState();
	}
	
	private void SetState( EState newState )
	{
		switch( newState )
		{
		case( EState.Idle ):
			transform.localScale = initialScale;
			break;

		case( EState.Play ):
			time = 0.0f;
			stage = 0;
			stageStartScale = initialScale;

			break;
		}
		
		state = newState;
	}

	private void UpdateState()
	{
		switch( state )
		{
		case( EState.Idle ):
			// stay still
			break;

		case( EState.Play ):
			{
				// update
				time += Time.deltaTime;

				// stage lerp
				float stageLerp = 1.0f;
				// A duration of zero or less reaches the target in one frame. Otherwise, at 0.25 s
				// into a 0.5 s stage, the scale is halfway between the start and the target.
				if( durations[stage] > 0.0f )
				{
					stageLerp = Mathf.Clamp( time / durations[stage], 0.0f, 1.0f );
				}
				transform.localScale = Vector3.Lerp( stageStartScale, scales[stage], stageLerp );

				// increment stage
				if( stageLerp >= 1.0f )
				{
					stage++;

					// loop, play again
					if( stage < durations.Length )
					{
						// The next stage starts from the scale just reached. Time is reset to
						// zero, so any overshoot is dropped.
						stageStartScale = transform.localScale;
						time = 0.0f;
					}
					// continue to a restart
					else if( loop == true )
					{
						// A loop restarts from initialScale rather than the last target, so the
						// scale jumps if the two differ.
						SetState( EState.Play );
					}
					// continue to the finish
					else
					{
						SetState( EState.Idle );
					}
				}
			}
			break;
		}
	}

#region CONTROL
	
	public void Play()
	{
		SetState( EState.Play );
	}

	public void Stop()
	{
		SetState( EState.Idle );
	}

#endregion // CONTROL
}
