/*
 * Holds one achievement entry's title and description texts and its locked and unlocked visuals,
 * which the menu fills in and toggles.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementUIElement : MonoBehaviour
{
    [SerializeField] public Text titleUI;
    [SerializeField] public Text descriptionUI;
    [SerializeField] public GameObject closeUI;
    [SerializeField] public GameObject openUI;
}
