using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD box of the current mission: its description, and its progress as "done/total" with a bar.
/// </summary>
public class MissionBox : MonoBehaviour
{
	public Text description;
	public Text progress;
	public Image progress_bar;

	public void SetText(string text)
	{
		description.text = text;
	}

	public void SetProgress(int done, int total)
	{
		progress.gameObject.SetActive(true);
		progress_bar.gameObject.SetActive(true);

		progress.text = done + "/" + total;
		progress_bar.fillAmount = total > 0 ? (float)done / total : 1;
	}

	public void HideProgress()
	{
		progress.gameObject.SetActive(false);
		progress_bar.gameObject.SetActive(false);
	}
}
