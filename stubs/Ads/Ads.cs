// Stand-in for the ad network's components (MIBEVO_Show, GMHZ_Show): no ads are shown; each ad
// that the game asks for is counted and logged.
using UnityEngine;

public class AdShow<T> : MonoBehaviour where T : AdShow<T>
{
	static T instance;

	public int asked;

	public static T Instance
	{
		get
		{
			if (instance == null) instance = FindObjectOfType<T>();
			return instance;
		}
	}

	public void ShowNow()
	{
		asked++;
		Debug.Log("Ad asked for: " + typeof(T).Name);
	}
}

public class MIBEVO_Show : AdShow<MIBEVO_Show>
{
	public bool show_on_timer;
}

public class GMHZ_Show : AdShow<GMHZ_Show> { }
