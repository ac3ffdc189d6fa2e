using UnityEngine;

/// <summary>
/// Tutorial panel, opened by MainConroller on a first game.
/// </summary>
public class TutorialController : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}
}
