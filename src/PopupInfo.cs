/*
 * Shows a text label at full opacity for show_time seconds, then fades it out and hides the
 * object; calling Show again restarts the cycle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupInfo : MonoBehaviour
{
	public Text label;
	public float show_time;
	public float flash_time;
	public bool useUnscaledTime;

	public void Show(string text)
	{
		gameObject.SetActive(true);
		StopAllCoroutines();

		label.text = text;
		StartCoroutine("cr_Show");
	}

	IEnumerator cr_Show()
	{
		Color col = Color.white;
		float t = show_time;

		label.color = col;

		yield return new WaitForSeconds(show_time);

		while (t > 0)
		{
			yield return null;
			t -= useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
			// Alpha is t / flash_time as t counts down from show_time to zero.
			col.a = t / flash_time;
			label.color = col;
		}

		gameObject.SetActive(false);
	}

}
