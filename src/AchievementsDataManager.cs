/*
 * Tracks achievement progress as integer counters in PlayerPrefs, keyed by "Ach." plus the title,
 * with targets taken from the constData asset. An achievement counts as open once its counter
 * reaches maxCounter. Increments stop there, and the increment that first reaches the target
 * raises OnAchievementOpen. Lookups by title find the list index and reuse the index-based
 * methods.
 */
using UnityEngine;

[Prefab("AchData", true)]
public class AchievementsDataManager : Singleton<AchievementsDataManager>
{
  public delegate void AchievementOpen(string title);

  [SerializeField] public AchievementsData constData;
  public AchievementOpen OnAchievementOpen;

  /// <summary>
  /// An open achievement returns true without counting. An unknown title is logged and returns
  /// false.
  /// </summary>
  public bool IncrementAchievementByName(string title)
  {
    if(GetAchievementState(title)) {
      return true;
    }
    var id = constData.achievements.FindIndex(x => x.title == title);
    if (id < 0)
    {
      Debug.Log("Didn't find achievement with name " + title + " for increment.");
      return false;
    }
    return IncrementAchievmentById(id);
  }

  public bool IncrementAchievmentById(int id)
  {
    if(GetAchievementState(id)) {
      return true;
    }
    // Example: with maxCounter 3 and a stored 2, this writes 3, so the check below becomes true
    // and the event fires once. Later calls return early above.
    PlayerPrefs.SetInt("Ach." + constData.achievements[id].title, PlayerPrefs.GetInt("Ach." + constData.achievements[id].title) + 1);
    var achievmentState = GetAchievementState(id);
    if (achievmentState)
    {
      // Nobody listens yet while MainConroller.Awake restores the allies' babies.
      OnAchievementOpen?.Invoke(constData.achievements[id].title);
      Debug.Log("opened achievement with id = " + id + " " + constData.achievements[id].title);
    }
    return GetAchievementState(id);
  }

  public bool GetAchievementState(string title)
  {
    var id = constData.achievements.FindIndex(x => x.title == title);
    if (id < 0)
      return false;
    return GetAchievementState(id);
  }

  public bool GetAchievementState(int id)
  {
    // A missing key reads as 0, so an achievement with maxCounter 0 or less is open from the
    // start.
    return PlayerPrefs.GetInt("Ach." + constData.achievements[id].title, 0) >= constData.achievements[id].maxCounter;
  }

  public string GetAchievementValue(int id)
  {
    // Gives progress text such as "2 / 5" for the locked entry in the menu.
    return PlayerPrefs.GetInt("Ach." + constData.achievements[id].title, 0) + " / " + constData.achievements[id].maxCounter;
  }
}
