/// <summary>
/// Single food is used up when eaten; endless food and water stay.
/// </summary>
public enum FoodType
{
	FoodSingle,
	FoodEndless,
	WaterSingle,
	WaterEndless
}
