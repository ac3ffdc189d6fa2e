using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Object pools by key. Init fills each pool with inactive copies of its prefab; Pop hands one out
/// active (a new copy when none is left) and Return puts it back inactive.
/// </summary>
public class MonoPull : MonoBehaviour
{
	[System.Serializable]
	public class Pull
	{
		public string key;
		public GameObject prefab;
		public int count;
	}

	public static MonoPull Instance;
	public Pull[] pulls;

	Dictionary<string, Pull> pull_by_key;
	Dictionary<string, List<GameObject>> free_objects;
	Dictionary<GameObject, string> keys_of_objects;

	public void Init()
	{
		Instance = this;
		pull_by_key = new Dictionary<string, Pull>();
		free_objects = new Dictionary<string, List<GameObject>>();
		keys_of_objects = new Dictionary<GameObject, string>();

		foreach (var pull in pulls)
		{
			pull_by_key.Add(pull.key, pull);
			free_objects.Add(pull.key, new List<GameObject>());

			for (int i = 0; i < pull.count; i++)
				Return(Create(pull), pull.key);
		}
	}

	GameObject Create(Pull pull)
	{
		GameObject obj = Instantiate(pull.prefab, transform);
		keys_of_objects.Add(obj, pull.key);
		return obj;
	}

	public GameObject Pop(string key)
	{
		List<GameObject> free = free_objects[key];
		GameObject obj;

		if (free.Count > 0)
		{
			obj = free[free.Count - 1];
			free.RemoveAt(free.Count - 1);
		}
		else
		{
			obj = Create(pull_by_key[key]);
		}

		obj.SetActive(true);
		return obj;
	}

	public void Return(GameObject obj, string key)
	{
		obj.SetActive(false);
		// An object returned twice is kept once, so Pop never hands it out twice.
		if (!free_objects[key].Contains(obj))
			free_objects[key].Add(obj);
	}

	public void Return(GameObject obj)
	{
		Return(obj, keys_of_objects[obj]);
	}
}
