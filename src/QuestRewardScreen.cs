/*
 * Activates the reward screen and fills in its reward and quest description text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestRewardScreen : MonoBehaviour
{
	[SerializeField]
	private Text _questDescription, _reward;

	public void ShowQuestRewardScreen(string reward, string description)
	{
		gameObject.SetActive(true);
		_reward.text = reward;
		_questDescription.text = description;
	}
}
