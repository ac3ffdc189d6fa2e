using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchTests
{
	readonly ITestOutputHelper output;
	public ScratchTests(ITestOutputHelper o) { output = o; }

	void Report(System.IO.StringWriter log)
	{
		output.WriteLine(string.Join("\n", log.ToString().Split('\n').Where(l => !l.StartsWith("[")).Take(40)));
		foreach (var e in EngineHost.errors) output.WriteLine("ERR " + e);
	}

	[Fact]
	public void EatSpawnedFood()
	{
		World.Start(1);
		var log = new System.IO.StringWriter();
		EngineHost.log = log;
		World.Frames(400);
		var food = World.Find("Pool").GetComponentsInChildren<Food>().FirstOrDefault(f => !(f is NPCBehaviour));
		output.WriteLine("food " + food?.name);
		World.Place(food.transform.position - Vector3.forward * 6, food.transform.position);
		try { World.Tap("EatButton"); } catch (Exception e) { output.WriteLine("THROWN " + e.GetType().Name + " " + e.Message + e.StackTrace); }
		var mussel = World.Find("Mussel").transform.position;
		World.Place(mussel - Vector3.forward * 6, mussel);
		try { World.Tap("EatButton"); } catch (Exception e) { output.WriteLine("THROWN " + e.GetType().Name + " " + e.Message + e.StackTrace); }
		Report(log);
	}

	[Fact]
	public void LongRun()
	{
		World.Start(0);
		var log = new System.IO.StringWriter();
		EngineHost.log = log;
		for (int i = 0; i < 30; i++)
		{
			EngineHost.SetAxis("Horizontal", (i % 3) - 1);
			EngineHost.SetAxis("Vertical", 1);
			World.Player.heigth_slider.value = (i % 5 - 2) / 2f;
			World.Frames(100);
			if (i % 4 == 0) World.Tap("AttackButton");
		}
		output.WriteLine("pos " + World.Player.position + " hp " + World.Stat(StatType.health) + " spawned " + BotController.Instance.GetSpawnedObjects().Count);
		Report(log);
	}
}
