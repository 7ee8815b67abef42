using UnityEngine;

/// <summary>
/// Animator helpers.
/// </summary>
public static class AnimatorExtensions
{
	// Clears every other trigger before setting this one, so a trigger queued earlier cannot fire
	// after it.
	public static void SetExclusiveTrigger(this Animator animator, string trigger)
	{
		foreach (AnimatorControllerParameter parameter in animator.parameters)
		{
			if (parameter.type == AnimatorControllerParameterType.Trigger && parameter.name != trigger)
			{
				animator.ResetTrigger(parameter.name);
			}
		}
		animator.SetTrigger(trigger);
	}
}
