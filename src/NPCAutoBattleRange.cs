using UnityEngine;

/// <summary>
/// Squared range within which a creature looks for a fight; EditorNPC_ranges draws it.
/// </summary>
public class NPCAutoBattleRange : MonoBehaviour
{
	public float agrro_range_sqr;
}
