using UnityEngine;
using System.Collections;

/// <summary>
/// World-space indicator that fades in on Show and out on Hide; a new call cuts the running fade.
/// </summary>
public class SimpleIndicator : MonoBehaviour
{
	public SpriteRenderer sr_back;
	public float anim_time;

	protected bool inited;

	public virtual void Init()
	{
		inited = true;
	}

	public void Show()
	{
		StopCoroutine("cr_Hide");
		StopCoroutine("cr_Show");
		StartCoroutine("cr_Show");
	}

	public void Hide()
	{
		StopCoroutine("cr_Show");
		StopCoroutine("cr_Hide");
		StartCoroutine("cr_Hide");
	}

	protected virtual IEnumerator cr_Show()
	{
		sr_back.color = Color.white;
		yield break;
	}

	protected virtual IEnumerator cr_Hide()
	{
		sr_back.color = new Color(1, 1, 1, 0);
		yield break;
	}
}
