// Stand-in for Unity Standard Assets' CrossPlatformInput: the on-screen joystick's virtual axes,
// which the host sets (EngineHost.SetAxis), and the rig that shows or hides the stick.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static float GetAxis(string name) { return axes.TryGetValue(name, out var value) ? value : 0; }
	}

	public class MobileControlRig : MonoBehaviour
	{
		public GameObject stick;

		public void ShowStick(bool show) { stick.SetActive(show); }
	}
}
