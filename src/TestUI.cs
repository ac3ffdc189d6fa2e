/*
 * Debug handlers for UI controls. They assign a quest to the nearby giver by typed index, raise
 * the player level, add gold, move the player to village objects found by name, force mission
 * completion, or delete saved prefs and reload defaults.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestUI : MonoBehaviour
{
	public void SetSpecificQuestById(InputField input)
	{
		int id = 0;
		// Text that is not a number, or an index out of range, leaves the giver unchanged.
		if (int.TryParse (input.text, out id) && id >= 0 && id < MainConroller.Instance.task_controller.quests.Count)
			MainConroller.Instance.task_controller.closeActiveQuestGiver.quest = MainConroller.Instance.task_controller.quests [id];
	}

	public void GetMaxLevel()
	{
		StaticData.PlayerLevel++;
	}

	public void GetGold()
	{
		StaticData.AddGold (10000);
		// The gold label is rewritten by hand so it shows the new total.
		MainConroller.Instance.gold.text = StaticData.GoldCurrent.ToString();
	}

	public void GoToNorth()
	{
		Transform player = GameObject.Find ("Player").transform;
		player.position = GameObject.Find ("Willages/North").transform.position;
	}

	public void GoToEast()
	{
		Transform player = GameObject.Find ("Player").transform;
		player.position = GameObject.Find ("Willages/East").transform.position;
	}

	public void GoToSouth()
	{
		Transform player = GameObject.Find ("Player").transform;
		player.position = GameObject.Find ("Willages/South").transform.position;
	}

	public void Win()
	{
		MainConroller.Instance.task_controller.CompleteMission();
	}

	/// <summary>
	/// The label is refreshed after the defaults reload so that it matches them.
	/// </summary>
	public void ClearAll()
	{
		PlayerPrefs.DeleteAll();
		StaticData.LoadDefault();
		MainConroller.Instance.gold.text = StaticData.GoldCurrent.ToString();
	}

}
