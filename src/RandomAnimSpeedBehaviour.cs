/*
 * When the state starts, sets the Animator's overall speed to speedMultiplier plus a random offset
 * between -speedVariance and speedVariance, and restores the previous speed when the state ends.
 * For example, a multiplier of 1 with a variance of 0.2 gives a speed of about 0.8 to 1.2.
 */
using UnityEngine;

public class RandomAnimSpeedBehaviour : StateMachineBehaviour
{

	public float speedVariance;

	float oldSpeed;
	public float speedMultiplier = 1.0f;

	override public void OnStateEnter(Animator animator,
									  AnimatorStateInfo stateInfo,
									  int layerIndex)
	{
		oldSpeed = animator.speed;
		animator.speed = speedMultiplier + RandomExt.Range( -speedVariance, speedVariance );
	}

	override public void OnStateExit(Animator animator,
									 AnimatorStateInfo stateInfo,
									 int layerIndex)
	{
		animator.speed = oldSpeed;
	}
}
