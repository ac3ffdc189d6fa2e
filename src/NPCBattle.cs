using UnityEngine;
using System.Linq;

/// <summary>
/// A fight of two sides of creatures for the player to watch. Each creature takes an enemy of the
/// other side; when one side has nobody left alive the mission is complete.
/// </summary>
public class NPCBattle : MonoBehaviour
{
	public NPCBehaviour[] side_a;
	public NPCBehaviour[] side_b;

	bool ended;

	void Start()
	{
		foreach (var npc in side_a.Concat(side_b))
			npc.Init();

		for (int i = 0; i < side_a.Length; i++)
			side_a[i].ToNPCBattleState(side_b[i % side_b.Length], this, 0);

		for (int i = 0; i < side_b.Length; i++)
			side_b[i].ToNPCBattleState(side_a[i % side_a.Length], this, 1);
	}

	/// <summary>
	/// Called by a creature of side whose enemy is dead: it takes the next live enemy. The winners
	/// go on striking the dead, so the mission completes only the first time.
	/// </summary>
	public void battleProgress(NPCBehaviour npc, int side)
	{
		NPCBehaviour enemy = (side == 0 ? side_b : side_a).FirstOrDefault(x => !x.Dead);

		if (enemy != null)
			npc.ToNPCBattleState(enemy, this, side);
		else if (!ended)
		{
			ended = true;
			MainConroller.Instance.task_controller.CompleteMission();
		}
	}
}
