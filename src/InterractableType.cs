public enum InterractableType
{
	None,
	Food,
	Enemy,
	Ally
}
