using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen shown when a mission is done, with the gold it paid.
/// </summary>
public class WinScreen : MonoBehaviour
{
	public Text reward;

	public void Show(int reward_value)
	{
		gameObject.SetActive(true);
		reward.text = reward_value.ToString();
	}
}
