/*
 * Offers this object's quest through the task controller's UI while the player is inside its
 * trigger, but only while the current task's description is "Survive!".
 */
using UnityEngine;

public class QuestGiver : MonoBehaviour {

	[HideInInspector]
	public Task quest;

	void OnTriggerEnter(Collider other) {
		if ( other.CompareTag ( "Player" ) && MainConroller.Instance.task_controller.Current_task.description == "Survive!" ) {
			Debug.Log ( "Player is in a quest giver trigger" );
			MainConroller.Instance.task_controller.showQuestInfoButton.gameObject.SetActive ( true );
			MainConroller.Instance.task_controller.closeActiveQuestGiver = this;
			MainConroller.Instance.task_controller.questDescription.text = quest.description;
			// Each entry adds another listener that sets this quest; leaving the trigger clears
			// all runtime listeners from the button.
			MainConroller.Instance.task_controller.getQuestButton.onClick.AddListener ( () => MainConroller.Instance.task_controller.SetTask ( quest ) );
		}
	}

	void OnTriggerExit(Collider other) {
		if ( other.CompareTag ( "Player" ) && MainConroller.Instance.task_controller.Current_task.description == "Survive!" ) {
			Debug.Log ( "Player is outside a quest giver trigger" );                
			MainConroller.Instance.task_controller.showQuestInfoButton.gameObject.SetActive ( false );
			// Leaving also assigns this giver, so closeActiveQuestGiver stays set after the player
			// exits.
			MainConroller.Instance.task_controller.closeActiveQuestGiver = this;
			MainConroller.Instance.task_controller.getQuestButton.onClick.RemoveAllListeners ();
		}
	}

}
