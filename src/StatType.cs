/// <summary>
/// Player stats; StaticData keeps a level for each and PlayerStats a current and maximum value.
/// </summary>
public enum StatType
{
	health,
	energy,
	hunger,
	water,
	attack
}
