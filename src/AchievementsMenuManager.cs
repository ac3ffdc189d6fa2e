/*
 * Rebuilds the achievement list each time the menu is enabled. Old entries are destroyed, then one
 * entry per achievement is created in list order with its title and description. Each entry shows
 * either its open visual or its locked visual with a progress count.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsMenuManager : MonoBehaviour
{
  [SerializeField] private AchievementUIElement entryPrefab;
  [SerializeField] private Transform achievementContainer;

  private void OnEnable()
  {
    ShowAchievements();
  }

  private void ShowAchievements()
  {
    // Destroy takes effect at the end of the frame, so childCount stays the same while this loop
    // runs.
    for (int i = 0; i < achievementContainer.childCount; i++)
    {
      Destroy(achievementContainer.GetChild(i).gameObject);
    }

    var achievements = Singleton<AchievementsDataManager>.Instance.constData;

    for (int i = 0; i < achievements.achievements.Count; i++)
    {
      var entry = Instantiate(entryPrefab, achievementContainer, false);
      entry.titleUI.text = achievements.achievements[i].title;
      entry.descriptionUI.text = achievements.achievements[i].description;
      var achievementOpened = Singleton<AchievementsDataManager>.Instance.GetAchievementState(i);
      if (!achievementOpened)
      {
        entry.closeUI.GetComponent<Text>().text = Singleton<AchievementsDataManager>.Instance.GetAchievementValue(i);
      }

      entry.openUI.SetActive(achievementOpened);
      entry.closeUI.SetActive(!achievementOpened);
    }
  }
}
