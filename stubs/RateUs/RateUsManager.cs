// Stand-in for the store-rating prompt: no store is asked; each prompt is counted and logged.
using UnityEngine;

namespace AppAdvisory.VSRATE
{
	public static class RateUsManager
	{
		public static int asked;

		public static void ShowRateUsMessage()
		{
			asked++;
			Debug.Log("Rate-us prompt asked for");
		}
	}
}
