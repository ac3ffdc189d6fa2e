/// <summary>
/// Inspector slot of TaskController's parse tools; it holds no data of its own.
/// </summary>
[System.Serializable]
public class MissionParseKeyValuePairs
{
}
