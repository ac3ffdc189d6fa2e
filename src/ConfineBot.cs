/*
 * Keeps a bot inert until the player first comes within canMoveWhenPlayerCloserThan units. At that
 * point it wires the bot up: food reports being eaten to the task controller and destroys the
 * object, and NPCs are initialised and report deaths to the bot controller.
 */
using UnityEngine;

public class ConfineBot : MonoBehaviour {

    private bool init;

    public float canMoveWhenPlayerCloserThan = 100f;



    // Update is called once per frame
    void Update()
    {
        if (PlayerIsNear && !init) {
            InitBot();
        }
    }

    bool PlayerIsNear {

        get {
            return Vector3.Distance(transform.position, PlayerController.Instance.transform.position) < canMoveWhenPlayerCloserThan;
        }
    }

    void InitBot() {
        Food food = GetComponent<Food>();
        if (food != null)
        {
            food.OnEat += (Food obj) => {
                MainConroller.Instance.task_controller.ItemEated(food);
                Destroy(this.gameObject);
            };
        }

        NPCBehaviour npc = GetComponent<NPCBehaviour>();
        if (npc != null)
        {
            npc.Init();
            npc.OnDeath += (NPCBehaviour obj) => {
                BotController.Instance.OnNPCDie(npc);
            };
        }

        // Set last so that Update never calls InitBot again and the handlers are attached only
        // once.
        init = true;
    }
}
