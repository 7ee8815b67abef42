/*
 * On entering the state machine, writes a random value from RandomExt.Range(0, numAnims) into the
 * "randomIndex" integer parameter, where the animator's transitions can read it.
 */
using UnityEngine;

public class RandomAnimStateBehaviour : StateMachineBehaviour
{
	public int numAnims;
	
	override public void OnStateMachineEnter( Animator animator, int statemachinePathHash )
	{
		animator.SetInteger( "randomIndex", RandomExt.Range( 0, numAnims ) );
	}
}
