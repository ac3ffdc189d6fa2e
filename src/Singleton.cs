using UnityEngine;

/// <summary>
/// One instance per type: the live object in the scene, else a copy of the prefab that T's
/// PrefabAttribute names (kept between scenes when Persistent), else a new object with T.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance = null;

	public static T Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType<T>();

			if (instance == null)
			{
				var attr = (PrefabAttribute)System.Attribute.GetCustomAttribute(typeof(T), typeof(PrefabAttribute));
				GameObject prefab = attr != null ? Resources.Load<GameObject>(attr.Name) : null;

				if (prefab != null)
				{
					GameObject obj = Instantiate(prefab);
					if (attr.Persistent)
						DontDestroyOnLoad(obj);
					instance = obj.GetComponent<T>();
				}
				else
				{
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}
}
