/*
 * Defines the achievement list asset. An entry's position in the list is its id, and maxCounter is
 * the count needed to open it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Achievement
{
  public string title;
  public string description;
  public int maxCounter;
}

[CreateAssetMenu(fileName = "AchievementsData", menuName = "Inventory/AchievementData", order = 1)]
public class AchievementsData : ScriptableObject
{
  public List<Achievement> achievements;
}
