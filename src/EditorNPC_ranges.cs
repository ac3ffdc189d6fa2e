/*
 * Draws three diamonds in the scene, even in edit mode, one unit above the ground plane: red for
 * attack range around the NPC's head, green for the calm-down distance and yellow for the battle
 * search range around this object. Each diamond joins the points at the radius to the left,
 * forward, right and back, so its corners lie on a circle of that radius in world axes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditorNPC_ranges : MonoBehaviour {

    public NPCBehaviour npc_behaviour;
    public NPCAutoBattleRange battle_range;

	// Update is called once per frame
	void Update () {
		// Debug.DrawLine lines last a single frame by default, so all three shapes are redrawn on
		// every Update.
		DrawAttack();
		DrawCalmDown();
		DrawBattleSerch();
	}

    void DrawAttack() {
        // Centred on the head rather than this transform; with attack_range 2 the corners sit 2
        // units left, forward, right and back of the point one unit above the head.
        Debug.DrawLine(Vector3.up + npc_behaviour.head.position + Vector3.left * npc_behaviour.attack_range, Vector3.up + npc_behaviour.head.position + Vector3.forward * npc_behaviour.attack_range, Color.red);
        Debug.DrawLine(Vector3.up + npc_behaviour.head.position + Vector3.right * npc_behaviour.attack_range, Vector3.up + npc_behaviour.head.position + Vector3.back * npc_behaviour.attack_range, Color.red);
        Debug.DrawLine(Vector3.up + npc_behaviour.head.position + Vector3.forward * npc_behaviour.attack_range, Vector3.up + npc_behaviour.head.position + Vector3.right * npc_behaviour.attack_range, Color.red);
        Debug.DrawLine(Vector3.up + npc_behaviour.head.position + Vector3.back * npc_behaviour.attack_range, Vector3.up + npc_behaviour.head.position + Vector3.left * npc_behaviour.attack_range, Color.red);
    }

    void DrawCalmDown()
    {
        Debug.DrawLine(Vector3.up + transform.position + Vector3.left * npc_behaviour.calm_down_distance, Vector3.up + transform.position + Vector3.forward * npc_behaviour.calm_down_distance, Color.green);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.right * npc_behaviour.calm_down_distance, Vector3.up + transform.position + Vector3.back * npc_behaviour.calm_down_distance, Color.green);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.forward * npc_behaviour.calm_down_distance, Vector3.up + transform.position + Vector3.right * npc_behaviour.calm_down_distance, Color.green);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.back * npc_behaviour.calm_down_distance, Vector3.up + transform.position + Vector3.left * npc_behaviour.calm_down_distance, Color.green);
    }

    void DrawBattleSerch()
    {

        // The range is stored squared, so its root is the radius: agrro_range_sqr 25 puts the
        // corners 5 units out.
        float size = Mathf.Sqrt(battle_range.agrro_range_sqr);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.left * size, Vector3.up + transform.position + Vector3.forward * size, Color.yellow);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.right * size, Vector3.up + transform.position + Vector3.back * size, Color.yellow);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.forward * size, Vector3.up + transform.position + Vector3.right * size, Color.yellow);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.back * size, Vector3.up + transform.position + Vector3.left * size, Color.yellow);
    }

}
