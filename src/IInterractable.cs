using UnityEngine;

/// <summary>
/// Anything the player's searcher trigger reports: food, creatures and allies.
/// </summary>
public interface IInterractable
{
	InterractableType interractale_type { get; }
	MonoBehaviour GetMB();
}
