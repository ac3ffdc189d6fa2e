/*
 * When the state is entered, sends "Method1" to the animator's GameObject; when the state is left,
 * clears any pending "DamageTaken" trigger.
 */
using UnityEngine;

public class NPCAttackSMB : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SendMessage("Method1");
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.ResetTrigger("DamageTaken");
	}
}
