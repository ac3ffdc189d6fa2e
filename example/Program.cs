// The host: plays the engine's part. It registers and builds the Game scene, then turns lines of
// standard input into the player's hands, and at the end sends OnApplicationQuit and saves the
// progress (to the file named by the first argument, game.prefs by default).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Reads commands until input ends, one per line. A failing command prints "! " and its
	/// message, and the loop goes on. A call made through reflection wraps its exception in
	/// TargetInvocationException, so the inner message is the one shown.
	/// </summary>
	public static void Main(string[] args)
	{
		// The prefs file is opened before the scene is built, so the stored values are already in
		// PlayerPrefs when the scene is created.
		EngineHost.PrefsFile(args.Length > 0 ? args[0] : "game.prefs");
		// A fixed seed makes the same input give the same run.
		UnityEngine.Random.InitState(1);
		EngineHost.RegisterScene("Game", GameScene.Build);
		EngineHost.LoadScene("Game");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Runs of spaces give no empty words, so "  axis 1  0" becomes ["axis", "1", "0"].
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			try
			{
				Run(words);
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + (e is TargetInvocationException ? e.InnerException : e).Message);
			}
		}
		// Quit runs only once input is exhausted: scripts get OnApplicationQuit, then the prefs
		// are written to the file.
		EngineHost.Quit();
	}

	/// <summary>
	/// A command with too few words throws IndexOutOfRangeException, which Main reports. Numbers
	/// are read with the invariant culture, so "0.5" parses the same on every locale.
	/// </summary>
	public static void Run(string[] words)
	{
		switch (words[0])
		{
			case "frames": EngineHost.Frames(int.Parse(words[1])); break;
			case "axis":
				EngineHost.SetAxis("Horizontal", float.Parse(words[1], CultureInfo.InvariantCulture));
				EngineHost.SetAxis("Vertical", float.Parse(words[2], CultureInfo.InvariantCulture));
				break;
			// The slider's value is set directly, with no pointer event.
			case "height": UnityEngine.Object.FindObjectOfType<HeigthSlider>().value = float.Parse(words[1], CultureInfo.InvariantCulture); break;
			// The key counts as down for the next frame only, since EngineHost.Frame clears the
			// pressed keys at its end.
			case "key": EngineHost.PressKey(Enum.Parse<KeyCode>(words[1])); break;
			case "call": Call(words[1], words.Skip(2).ToArray()); break;
			// A name that matches nothing gives null here, and the NullReferenceException is
			// reported by Main.
			case "open": EngineHost.Find(words[1]).SetActive(true); break;
			case "close": EngineHost.Find(words[1]).SetActive(false); break;
			case "status": Status(); break;
			default: Console.WriteLine("? frames N | axis H V | height V | key K | call Type.Method [args] | open NAME | close NAME | status"); break;
		}
	}

	// Type.Method [args] calls the method on the scene's object of that type (or the static one);
	// Name.onClick taps the button of the object of that name.
	static void Call(string target, string[] args)
	{
		string[] parts = target.Split('.');
		Type type = typeof(MainConroller).Assembly.GetType(parts[0]);
		// A word is read as a button name only when no type of the game's assembly has that name.
		if (type == null && parts[1] == "onClick")
		{
			var button = EngineHost.Find(parts[0]).GetComponent<Button>();
			if (button.gameObject.activeInHierarchy && button.interactable) button.onClick.Invoke();
			else Console.WriteLine(parts[0] + " is not shown or not enabled");
			return;
		}
		if (type == null)
		{
			Console.WriteLine("? no type " + parts[0] + " in the game");
			return;
		}
		// A static method, or a type that is not a component, is invoked with a null target.
		// FindComponent looks at active objects before inactive ones.
		object obj = typeof(Component).IsAssignableFrom(type) ? EngineHost.FindComponent(type) : null;
		// The first method of that name whose parameters the words can be read as.
		foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
			.Where(m => m.Name == parts[1] && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length))
		{
			object[] values;
			try
			{
				// Parameters past the given words get Type.Missing, so Invoke uses their defaults.
				// For Bar(int a, bool b = false) and the words "3", this gives [3, Missing]. Enum
				// parameters are read by member name.
				values = method.GetParameters().Select((p, i) => i >= args.Length ? Type.Missing :
					p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
			}
			catch (InvalidCastException)
			{
				// This overload cannot take these words, so the next one with the same name is
				// tried.
				continue;
			}
			object result = method.Invoke(obj, values);
			// A void method returns null, so it prints nothing.
			if (result != null) Console.WriteLine(result);
			return;
		}
		Console.WriteLine("? no " + target + " takes " + args.Length + " such arguments");
	}

	// The screen: every active text, the bars, the octopus's colour, the eat button, the target mark
	// and what lives within 100 units, then the player and the mission.
	static void Status()
	{
		// Only enabled texts that are not empty are listed; line breaks are flattened to spaces.
		foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text != ""))
			Console.WriteLine("  " + Path(text.transform) + ": " + text.text.Replace("\n", " "));
		var player = PlayerController.Instance;
		Console.WriteLine("bars: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Indicator>()
			.Select(i => string.Format(CultureInfo.InvariantCulture, "{0} {1:F2}{2}", i.name, i.fill.fillAmount, i.Panic ? " panic" : ""))) + "; colour " + player.octopusColorChanger.CurState);
		if (player.btn_eat_image.gameObject.activeInHierarchy) Console.WriteLine("eat button: " + player.btn_eat_image.sprite.name);
		var mark = MainConroller.Instance.task_controller.targetMark;
		if (mark.activeInHierarchy) Console.WriteLine("target mark: " + mark.transform.position);
		// Creatures are Food too; for them the state or "dead" and the health bar's value are
		// added.
		foreach (var food in UnityEngine.Object.FindObjectsOfType<Food>().Where(f => Vector3.Distance(f.transform.position, player.position) < 100))
			Console.WriteLine("  " + food.name + " " + food.transform.position + (food is NPCBehaviour npc
				? (npc.Dead ? " dead" : " " + npc.state) + string.Format(CultureInfo.InvariantCulture, " health {0:F2}", npc.indicator.value) : ""));
		Console.WriteLine(string.Format("player: health {0}/{1} energy {2}/{3} hunger {4}/{5} oxygen {6}/{7} position {8} heading {9:F0}",
			player.Stats[StatType.health], player.Stats.GetMaxValue(StatType.health), player.Stats[StatType.energy], player.Stats.GetMaxValue(StatType.energy),
			player.Stats[StatType.hunger], player.Stats.GetMaxValue(StatType.hunger), player.Stats[StatType.water], player.Stats.GetMaxValue(StatType.water),
			player.position, player.transform.eulerAngles.y));
		// ExpToNewLvl is indexed by level minus one, so level 3 shows ExpToNewLvl[2]. A level past
		// the table's length shows "(top level)" instead.
		Console.WriteLine(string.Format("gold {0} level {1} exp {2}{3}{4}", StaticData.GoldCurrent, StaticData.PlayerLevel, StaticData.PlayerExp,
			StaticData.PlayerLevel <= StaticData.ExpToNewLvl.Length ? "/" + StaticData.ExpToNewLvl[StaticData.PlayerLevel - 1] : " (top level)", Time.timeScale == 0 ? " (paused)" : ""));
		Task task = MainConroller.Instance.task_controller.current_task;
		Console.WriteLine(string.Format("mission {0}: {1} ({2}, {3} to go)", StaticData.MissionLevel, task.description, task.action_req, task.TotalReq));
	}

	static string Path(Transform t)
	{
		// The path climbs until the root or an object named "Game", so a text under
		// Game/Canvas/Gold prints as "Canvas/Gold".
		return t.parent == null || t.parent.name == "Game" ? t.name : Path(t.parent) + "/" + t.name;
	}
}
