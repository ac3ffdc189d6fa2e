/*
 * Fills a stats panel with the player's level and current stat values, and turns on one icon per
 * ally or child the player has.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatisticBox : MonoBehaviour {

	public Text level, health, energy, hunger, water, attack;
    public GameObject[] herd, breed;
    public RectTransform herd_parent;
    public Text message_herd, message_breed;

    public float herd_width_base = 100;

    // Use this for initialization
    void Start () {
        Show();
	}

    /// <summary>
    /// Reads live values from PlayerController.Instance.Stats rather than the StaticData formulas,
    /// so the player must exist; Start also calls this.
    /// </summary>
    public void Show() {
        gameObject.SetActive(true);
        level.text = "Level: " + StaticData.PlayerLevel;
        health.text = "Health: " + PlayerController.Instance.Stats[StatType.health];
        energy.text = "Energy: " + PlayerController.Instance.Stats[StatType.energy];
        hunger.text = "Hunger: " + PlayerController.Instance.Stats[StatType.hunger];
        water.text = "Oxygen: " + PlayerController.Instance.Stats[StatType.water];
        attack.text = "Attack: " + PlayerController.Instance.Stats[StatType.attack];
    }

    public void AddToHerd() {
        message_herd.gameObject.SetActive(false);
        // Turns on the first AllyCount icons, so herd needs at least that many; icons past the
        // count keep their state.
        for (int i = 0; i < StaticData.ally_info.AllyCount; i++)
        {
            herd[i].SetActive(true);
        }
    }

    public void AddToBreed() {
        message_breed.gameObject.SetActive(false);
        for (int i = 0; i < StaticData.ally_info.ChildCount; i++) {
            breed[i].SetActive(true);
        }
    }
}
