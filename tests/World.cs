// Test helper: a new engine world with the Game scene as example/GameScene builds it.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class World
{
	// Fresh progress (prefs set first by the test, if any), then the scene at mission level (a
	// level other than 0 overrides the stored one).
	public static void Start(int level = 0, System.Action prefs = null)
	{
		EngineHost.Reset();
		EngineHost.log = null;
		UnityEngine.Random.InitState(1);
		typeof(StaticData).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		StaticData.MissionLevel = 0;
		prefs?.Invoke();
		if (level != 0)
		{
			StaticData.Init();
			StaticData.MissionLevel = level;
		}
		EngineHost.RegisterScene("Game", GameScene.Build);
		EngineHost.LoadScene("Game");
	}

	public static PlayerController Player { get { return PlayerController.Instance; } }
	public static MainConroller Main { get { return MainConroller.Instance; } }
	public static TaskController Tasks { get { return Main.task_controller; } }
	public static GameObject Find(string name) { return EngineHost.Find(name); }
	public static T Get<T>(string name) where T : Component { return Find(name).GetComponent<T>(); }
	public static string Text(string name) { return Get<Text>(name).text; }
	// A tap reaches only a shown, interactable button.
	public static void Tap(string name)
	{
		var button = Get<Button>(name);
		Assert.True(button.gameObject.activeInHierarchy && button.interactable, name);
		button.onClick.Invoke();
	}
	public static void Frames(int count) { EngineHost.Frames(count); }
	public static int Stat(StatType type) { return Player.Stats[type]; }

	// Puts the player at a point facing a target.
	public static void Place(Vector3 position, Vector3 look_at)
	{
		Player.transform.position = position;
		Player.transform.LookAt(look_at);
		Frames(2);
	}

	// Taps attack once a second until the creature is dead.
	public static void Kill(NPCBehaviour npc)
	{
		for (int i = 0; i < 20 && !npc.Dead; i++)
		{
			Frames(50);
			Place(npc.transform.position - Player.transform.forward * 6, npc.transform.position);
			Tap("AttackButton");
		}
	}

	// Moves the player to and fro until the creature spawner has put out a plain food.
	public static Food SpawnedFood()
	{
		Food food = null;
		for (int i = 0; i < 100 && food == null; i++)
		{
			// Moving on sends the far creatures back, so new kinds spawn.
			Player.transform.position = new Vector3(i % 2 * 300, 90, 0);
			Frames(50);
			food = Find("Pool").GetComponentsInChildren<Food>().FirstOrDefault(f => !(f is NPCBehaviour));
		}
		return food;
	}

	public static int Achievement(int id)
	{
		return PlayerPrefs.GetInt("Ach." + AchievementsDataManager.Instance.constData.achievements[id].title);
	}

	public static void NoErrors() { Assert.Empty(EngineHost.errors); }
}
