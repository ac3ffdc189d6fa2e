using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// The objects each mission level uses, active only while StaticData.MissionLevel is that level,
/// and each mission's Reach centre and Bring target for TaskController's tools.
/// </summary>
public class SetObjActiveOnLevel : MonoBehaviour
{
	[System.Serializable]
	public class LevelObjects
	{
		public int level;
		public GameObject[] objects;
		public Transform reach_center;
		public Transform point_target;
	}

	public LevelObjects[] levels;
	// Unit of a Reach mission's radius; the mission's key count is the multiplier.
	public float radius;

	// Mission creatures read as dead until their Init, so only the ones killed here count as dead.
	HashSet<NPCBehaviour> killed = new HashSet<NPCBehaviour>();

	void Awake()
	{
		// The stored mission may not be loaded yet, since MainConroller.Awake can run later.
		StaticData.Init();
		foreach (var level in levels)
			foreach (var obj in level.objects)
			{
				obj.SetActive(level.level == StaticData.MissionLevel);
				foreach (var npc in obj.GetComponentsInChildren<NPCBehaviour>())
					npc.OnDeath += x => killed.Add(x);
			}
	}

	LevelObjects GetLevel(int level)
	{
		return levels.FirstOrDefault(x => x.level == level);
	}

	public float GetRadius()
	{
		return radius;
	}

	/// <summary>
	/// A live creature of the current mission whose task keys hold key, or null.
	/// </summary>
	public Transform FindInMissiongOjectsNPCWithKey(string key)
	{
		LevelObjects level = GetLevel(StaticData.MissionLevel);
		if (level == null)
			return null;

		NPCBehaviour npc = level.objects.SelectMany(x => x.GetComponentsInChildren<NPCBehaviour>())
			.FirstOrDefault(x => !killed.Contains(x) && x.task_keys.Contains(key));

		return npc != null ? npc.transform : null;
	}

	/// <summary>
	/// Puts the current mission's followers beside the player.
	/// </summary>
	public void TeleportFollowNPC()
	{
		Transform player = PlayerController.Instance.transform;

		foreach (var follower in GetLevel(StaticData.MissionLevel).objects.SelectMany(x => x.GetComponentsInChildren<FollwingAnimals>()))
			follower.position = player.position + player.right * 5;
	}

	public Transform GetCenterInReachMission(int mission)
	{
		LevelObjects level = GetLevel(mission);
		return level != null ? level.reach_center : null;
	}

	public Transform GetPointTarget(int mission)
	{
		LevelObjects level = GetLevel(mission);
		return level != null ? level.point_target : null;
	}
}
