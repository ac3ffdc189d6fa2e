/*
 * When a collider tagged Player enters this object's trigger, the achievement at the serialized
 * list index gets one increment.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SphereCollider))]
public class AchievementItem : MonoBehaviour
{
  [SerializeField] private int achievementID;
  private void OnTriggerEnter(Collider other)
  {
    if (other.CompareTag("Player"))
      Singleton<AchievementsDataManager>.Instance.IncrementAchievmentById(achievementID);
  }
}
