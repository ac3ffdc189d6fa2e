/*
 * Sets the animator's playback speed from its "Speed" parameter on every update of this state, and
 * resets it to 1 on exit.
 */
using UnityEngine;

public class MotionSpeedSMB : StateMachineBehaviour
{
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.speed = animator.GetFloat("Speed");
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.speed = 1;
	}
}
