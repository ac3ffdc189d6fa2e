/*
 * When eaten, a Food on this object reports to the task controller and destroys the object; an
 * NPCBehaviour here is initialised and its death is reported to BotController.
 */
using UnityEngine;

public class QuestItem : MonoBehaviour
{
	void Start()
	{
		var eatable = GetComponent<Food>();
		if (eatable != null)
		{
			eatable.OnEat += obj => 
			{
				MainConroller.Instance.task_controller.ItemEated(eatable);
				Destroy(gameObject);
			};
		}

		var collectable = GetComponent<NPCBehaviour>();
		if (collectable != null)
		{
			collectable.Init();

			collectable.OnDeath += obj =>
			{
				BotController.Instance.OnNPCDie(collectable);
			};
		}
	}
}
