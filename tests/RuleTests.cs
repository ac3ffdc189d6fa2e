// The rules, branches and error paths that the jobs rest on, grouped by the class that holds them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each fact pins the rules of one class. Most start a fresh scene; PlayerStats and Task are built
/// directly without one.
/// </summary>
public class RuleTests
{
	[Fact]
	public void StaticData_thresholds_levels_values_and_prices()
	{
		World.Start();
		var info = StaticData.ally_info;
		// Ally capacity by player level: 1 at levels 1 and 4, 3 at 12 and 7 at 30. At level 12 the
		// next ally level is 15.
		Assert.Equal(new[] { 1, 1, 3, 7 }, new[] { 1, 4, 12, 30 }.Select(level => { StaticData.PlayerLevel = level; return info.AllyCapacity; }));
		StaticData.PlayerLevel = 12;
		Assert.Equal(15, info.NextAllyLevel);
		// With Init(3, 2) at level 12, whose capacity is 3, no further ally is allowed, but a
		// child still is.
		info.Init(3, 2);
		Assert.False(info.AllyAllowed);
		Assert.True(info.ChildAllowed);

		StaticData.PlayerLevel = 1;
		StaticData.PlayerExp = 0;
		// From level 1 with 0 exp, 350 exp gives level 2 and keeps 250. Since 250 is more than the
		// 200 that level 2 shows as its need, one call raises at most one level.
		StaticData.AddExp(350);
		Assert.Equal(2, StaticData.PlayerLevel);
		Assert.Equal(250, StaticData.PlayerExp);
		StaticData.PlayerLevel = 30;
		// Level 30 stays at 30 even with 5000 more exp.
		StaticData.AddExp(5000);
		Assert.Equal(30, StaticData.PlayerLevel);

		// Energy level 2 gives 140 and costs 600 to upgrade. Attack level 5 gives 30. Energy level
		// 11 is past the price table and throws.
		StaticData.StatLevels[StatType.energy] = 2;
		StaticData.StatLevels[StatType.attack] = 5;
		Assert.Equal(140, StaticData.GetStatValue(StatType.energy));
		Assert.Equal(30, StaticData.GetStatValue(StatType.attack));
		Assert.Equal(600, StaticData.GetUpgradePrice(StatType.energy));
		StaticData.StatLevels[StatType.energy] = 11;
		Assert.Throws<System.IndexOutOfRangeException>(() => StaticData.GetUpgradePrice(StatType.energy));
	}

	[Fact]
	public void StaticData_save_writes_every_key_and_load_keeps_the_stored_counts()
	{
		// Stored AllyCount 2 and TutorialCompleted 0 are loaded as they are. Setting ChildCount
		// writes to PlayerPrefs at once, and every listed key must exist after the start.
		World.Start(0, () =>
		{
			PlayerPrefs.SetInt("GoldCurrent", 7);
			PlayerPrefs.SetInt("AllyCount", 2);
			PlayerPrefs.SetInt("ChildCount", 1);
			PlayerPrefs.SetInt("TutorialCompleted", 0);
		});
		Assert.Equal(2, StaticData.ally_info.AllyCount);
		Assert.False(StaticData.TutorialCompleted);
		StaticData.ally_info.ChildCount = 2;
		Assert.Equal(2, PlayerPrefs.GetInt("ChildCount"));
		foreach (var key in new[] { "GoldTotal", "PlayerLevel", "PlayerExp", "HigestLevel", "MissionLevel", "HealthLevel", "AttackLevel" })
			Assert.True(PlayerPrefs.HasKey(key), key);
	}

	[Fact]
	public void PlayerStats_clamp_every_change_to_zero_and_the_maximum()
	{
		// Trace of changes: 150 is clamped to 100, -500 to 0, a decrement at 0 stays 0 and still
		// fires, an increment gives 1, and -3 is clamped to 0.
		var stats = new PlayerStats(100, 100, 100, 100, 20);
		var changes = new List<int>();
		stats.OnValueChanged += (type, value) => changes.Add(value);
		stats[StatType.health] = 150;
		stats.AddValue(StatType.health, -500);
		stats.Decriment(StatType.health);
		stats.Incriment(StatType.health);
		stats.SetCurrentValue(StatType.health, -3);
		Assert.Equal(new[] { 100, 0, 0, 1, 0 }, changes);

		// Lowering the energy maximum to 50 leaves the stored 100 unchanged and fires nothing.
		// Only the next change, even a change of 0, clamps it to 50.
		stats.SetMaxValue(StatType.energy, 50);
		Assert.Equal(100, stats[StatType.energy]);
		Assert.Equal(5, changes.Count);
		stats.AddValue(StatType.energy, 0);
		Assert.Equal(50, stats[StatType.energy]);
	}

	[Fact]
	public void Missions_count_only_their_own_creatures()
	{
		World.Start(3);
		// In mission 3 a spawned fish counts, leaving 1.
		World.Kill(BotController.Instance.FindWithKey("Fish"));
		Assert.Equal(1, World.Tasks.current_task.TotalReq);

		World.Start(5);
		// In mission 5 a spawned shark does not count, but ReefShark1 does, and the point moves on
		// to ReefShark2.
		World.Kill(BotController.Instance.FindWithKey("Shark"));
		Assert.Equal(2, World.Tasks.current_task.TotalReq);
		World.Kill(World.Get<NPCBehaviour>("ReefShark1"));
		Assert.Equal(1, World.Tasks.current_task.TotalReq);
		Assert.Equal("ReefShark2", World.Tasks.current_task.point.name);

		World.Start(6);
		// In mission 6 neither the mussel nor spawned food tagged "Turtle" lowers the count from
		// 1.
		var mussel = World.Find("Mussel").transform.position;
		World.Place(mussel + Vector3.back * 6, mussel);
		World.Tap("EatButton");
		var food = World.SpawnedFood();
		food.task_keys = new[] { "Turtle" };
		World.Place(food.transform.position + Vector3.back * 6, food.transform.position);
		World.Tap("EatButton");
		Assert.Equal(1, World.Tasks.current_task.TotalReq);
		World.NoErrors();
	}

	[Fact]
	public void Eat_quests_count_food_only_inside_the_zone()
	{
		World.Start();
		var tasks = World.Tasks;
		// A Fish eat quest with no point is expected to have a zone anyway. Eating outside the
		// zone leaves the count at 1.
		tasks.SetTask(new Task("Eat a mussel", TaskAction.Eat, null, new Task.TaskKeyValuePair("Fish", 1)));
		Assert.True(tasks.current_task.ZoneReq);
		var food = World.Get<Food>("Mussel");
		food.task_keys = new[] { "Fish" };
		tasks.ItemEated(food);
		Assert.Equal(1, tasks.current_task.TotalReq);

		World.Frames(60);
		// Inside the point's zone the same food counts, leaving 0. Eating the untagged Spring
		// afterwards must log no error.
		World.Place(tasks.current_task.point.position, tasks.current_task.point.position + Vector3.forward);
		tasks.ItemEated(food);
		Assert.Equal(0, tasks.current_task.TotalReq);
		tasks.ItemEated(World.Get<Food>("Spring"));
		World.NoErrors();
	}

	[Fact]
	public void TaskController_tools_parse_missions_and_rewards()
	{
		World.Start();
		var tasks = World.Tasks;
		// The first eight rewards are 0 to 600, and missions 2 and 4 point at ReefCenter and
		// Mother.
		Assert.Equal(new[] { 0, 100, 200, 300, 400, 500, 550, 600 }, tasks.tasks.Take(8).Select(t => t.reward));
		Assert.Same(World.Find("ReefCenter").transform, tasks.tasks[2].point);
		Assert.Same(World.Find("Mother").transform, tasks.tasks[4].point);

		// Three lines give four tasks. "Shark3" splits into key "Shark" and count 3. The Reach
		// line's point is UnderWaterPoint, and "Crab" gives no key pairs.
		tasks.Mission = new TextAsset("Kill,Shark3,Point5\nReach,0,Point6\nSave,Crab,Point7\n");
		tasks.ParseMissions();
		Assert.Equal(4, tasks.tasks.Count);
		Assert.Equal("Shark", tasks.tasks[1].task_keys_values[0].task_key);
		Assert.Equal(3, tasks.tasks[1].TotalReq);
		Assert.Same(World.Find("Point5").transform, tasks.tasks[1].point);
		Assert.Same(World.Find("UnderWaterPoint").transform, tasks.tasks[2].point);
		Assert.Empty(tasks.tasks[3].task_keys_values);
		// Description lines map to tasks by index, so the third line, "Go", lands on tasks[2].
		tasks.Mission = new TextAsset("Survive!\nHunt\nGo");
		tasks.ParseDescriptions();
		Assert.Equal("Go", tasks.tasks[2].description);

		// An unknown action name such as "Swim" throws ArgumentException.
		tasks.Mission = new TextAsset("Swim,1,Point1");
		Assert.Throws<System.ArgumentException>(() => tasks.ParseMissions());
	}

	[Fact]
	public void Missions_run_to_the_last_level_and_open_their_achievements()
	{
		World.Start(14);
		// Every level from 0 to MaxLevel has its own description. Winning mission 14 opens
		// achievement 1.
		Assert.Equal(StaticData.MaxLevel + 1, World.Tasks.tasks.Select(t => t.description).Distinct().Count());
		World.Tasks.CompleteMission();
		World.Frames(160);
		Assert.Equal(1, World.Achievement(1));

		World.Start(11);
		// Mission 11 uses Point11 with radius 20 and parents the active target mark to it.
		Assert.Same(World.Find("Point11").transform, World.Tasks.current_task.point);
		Assert.Same(World.Tasks.current_task.point, World.Tasks.targetMark.transform.parent);
		Assert.True(World.Tasks.targetMark.activeInHierarchy);
		Assert.Equal(20, World.Tasks.current_task.radius);
		World.Start(StaticData.MaxLevel);
		// At MaxLevel, Next keeps both HigestLevel and the saved MissionLevel at MaxLevel and
		// stays on the "Eat 11 fish" mission.
		StaticData.HigestLevel = StaticData.MaxLevel;
		World.Tasks.CompleteMission();
		World.Frames(160);
		World.Tap("NextButton");
		World.Frames(1);
		Assert.Equal(StaticData.MaxLevel, StaticData.HigestLevel);
		Assert.Equal(StaticData.MaxLevel, PlayerPrefs.GetInt("MissionLevel"));
		Assert.Equal("Eat 11 fish", World.Text("Mission/Description"));
		World.NoErrors();
	}

	[Fact]
	public void ChangeQuest_steps_through_the_quests_and_stops_at_the_ends()
	{
		World.Start();
		var tasks = World.Tasks;
		tasks.closeActiveQuestGiver = World.Get<QuestGiver>("QuestGiver1");
		tasks.closeActiveQuestGiver.quest = tasks.quests[0];
		// -1 at index 0 stays on quests[0]. Three steps of +1 end on quests[2], and the panel
		// shows its description.
		tasks.ChangeQuest(-1);
		Assert.Same(tasks.quests[0], tasks.closeActiveQuestGiver.quest);
		tasks.ChangeQuest(1);
		tasks.ChangeQuest(1);
		tasks.ChangeQuest(1);
		Assert.Same(tasks.quests[2], tasks.closeActiveQuestGiver.quest);
		Assert.Equal(tasks.quests[2].description, World.Text("QuestPanel/Description"));

		World.Start(1);
		// At mission level 1 the quest info button stays hidden near a giver.
		var giver = World.Find("QuestGiver1").transform;
		World.Place(giver.position + Vector3.back * 6, giver.position);
		Assert.False(World.Find("QuestInfoButton").activeSelf);
	}

	[Fact]
	public void Task_copies_share_their_counters_and_need_a_point_and_radius_for_a_zone()
	{
		var pair = new Task.TaskKeyValuePair("Fish", 2);
		var task = new Task("Eat", TaskAction.Eat, null, pair) { radius = 5 };
		var copy = task.Copy();
		// The copy shares its key pair, so the copy's decrement drops the original's TotalReq from
		// 2 to 1. ZoneReq needs both a point and a radius above 0.
		copy.task_keys_values[0].value--;
		Assert.Equal(1, task.TotalReq);
		Assert.False(copy.ZoneReq);
		copy.point = new GameObject("Point").transform;
		Assert.True(copy.ZoneReq);
		copy.radius = 0;
		Assert.False(copy.ZoneReq);
	}

	[Fact]
	public void BotController_keeps_protected_creatures_and_finds_the_nearest()
	{
		World.Start();
		var bots = BotController.Instance;
		for (int i = 0; i < 10; i++)
		{
			// Fish spawn 40 to 90 units from the player on the horizontal plane.
			var offset = bots.Spawn("Fish").transform.position - World.Player.position;
			Assert.InRange(new Vector3(offset.x, 0, offset.z).magnitude, 40, 90);
		}
		// FindWithKey returns the nearer protected shark, the one at 50 units rather than 300.
		var near = bots.Spawn("Shark", true);
		var far = bots.Spawn("Shark", true);
		far.transform.position = World.Player.position + Vector3.right * 300;
		near.transform.position = World.Player.position + Vector3.right * 50;
		var loose = bots.Spawn("Fish");
		loose.transform.position = World.Player.position + Vector3.left * 300;
		Assert.Same(near, bots.FindWithKey("Shark"));

		// After 160 frames the protected shark at 300 units is still active, while the loose fish
		// is either inactive or back within 150 units.
		World.Frames(160);
		Assert.True(far.gameObject.activeSelf);
		Assert.False(loose.gameObject.activeSelf && Vector3.Distance(loose.transform.position, World.Player.position) > 150);
		World.NoErrors();
	}

	[Fact]
	public void Achievements_open_once_and_count_by_name()
	{
		World.Start();
		var data = AchievementsDataManager.Instance;
		var opened = new List<string>();
		data.OnAchievementOpen += title => opened.Add(title);
		// The second increment of achievement 9 still returns true, but the open event fires only
		// once, with the title "Growing Up".
		Assert.True(data.IncrementAchievmentById(9));
		Assert.True(data.IncrementAchievmentById(9));
		Assert.Equal(new[] { "Growing Up" }, opened);
		Assert.Equal(1, World.Achievement(9));

		// Incrementing by name returns false both for an achievement that is still closed and for
		// an unknown name. An unknown name's state is false.
		Assert.False(data.IncrementAchievementByName("Gourmet"));
		Assert.Equal("1 / 10", data.GetAchievementValue(8));
		Assert.False(data.IncrementAchievementByName("Nobody"));
		Assert.False(data.GetAchievementState("Nobody"));
	}

	[Fact]
	public void ColorChanger_holds_a_blocked_state_and_queues_the_next()
	{
		World.Start();
		var colour = World.Player.octopusColorChanger;
		World.Frames(1);
		// While Rage is blocked for 1, Panic waits. After 51 frames the waiting Panic is applied.
		colour.BlockStateForTime(ColorChanger.State.Rage, 1);
		colour.SetState(ColorChanger.State.Panic);
		Assert.Equal(ColorChanger.State.Rage, colour.CurState);
		World.Frames(51);
		Assert.Equal(ColorChanger.State.Panic, colour.CurState);

		// Hide is applied at once despite the block, and the player's material becomes "Hide".
		colour.BlockStateForTime(ColorChanger.State.Rage, 1);
		colour.SetState(ColorChanger.State.Hide);
		Assert.Equal(ColorChanger.State.Hide, colour.CurState);
		Assert.Equal("Hide", World.Find("Player").GetComponent<SkinnedMeshRenderer>().material.name);
	}

	[Fact]
	public void MonoPull_reuses_returned_objects_and_grows_when_empty()
	{
		World.Start();
		var pull = MonoPull.Instance;
		var first = pull.Pop("Shark");
		// Returning the same object twice stores it only once: after first is popped again, five
		// more pops are all new and are parented under the pool.
		pull.Return(first);
		pull.Return(first, "Shark");
		Assert.Same(first, pull.Pop("Shark"));
		Assert.True(first.activeSelf);

		var popped = Enumerable.Range(0, 5).Select(i => pull.Pop("Shark")).ToList();
		Assert.Equal(5, popped.Distinct().Count());
		Assert.DoesNotContain(first, popped);
		Assert.Same(pull.transform, popped[4].transform.parent);
		// An unknown key throws KeyNotFoundException.
		Assert.Throws<KeyNotFoundException>(() => pull.Pop("Whale"));
	}

	[Fact]
	public void MissionBox_and_indicators_show_progress_and_panic()
	{
		World.Start();
		var box = Object.FindObjectOfType<MissionBox>();
		// Progress 1 of 4 shows "1/4" with the bar at 0.25. HideProgress hides both, and any later
		// SetProgress shows them again, even 0 of 0.
		box.SetProgress(1, 4);
		Assert.Equal("1/4", box.progress.text);
		Assert.Equal(0.25f, box.progress_bar.fillAmount);
		box.HideProgress();
		Assert.False(box.progress.gameObject.activeSelf || box.progress_bar.gameObject.activeSelf);
		box.SetProgress(0, 0);
		Assert.True(box.progress.gameObject.activeSelf);

		var bar = World.Player.hp_indicator;
		// Setting Panic to true while it is already true does not set the animator's LOW flag
		// again.
		bar.Panic = true;
		Assert.True(bar.anim.GetBool("LOW"));
		bar.anim.SetBool("LOW", false);
		bar.Panic = true;
		Assert.False(bar.anim.GetBool("LOW"));

		var slider = World.Player.heigth_slider;
		// The wrapper clamps 3 to the slider's maximum of 1. A press marks it as being used, and
		// release sets it back to 0.
		slider.value = 3;
		Assert.Equal(1, slider.slider.value);
		slider.OnPointerDown(null);
		Assert.True(slider.Interracting);
		slider.OnPointerUp(null);
		Assert.Equal(0, slider.value);
	}

	[Fact]
	public void Buttons_popups_and_bars_time_their_fades()
	{
		World.Start();
		var attack = World.Player.attack_button;
		// The cooldown is about half over after 25 frames and finished by 55, which hides the
		// fill.
		attack.StartCD();
		World.Frames(25);
		Assert.InRange(attack.fill.fillAmount, 0.45f, 0.55f);
		Assert.False(attack.isReady);
		World.Frames(30);
		Assert.True(attack.isReady && !attack.fill.enabled);

		var popup = World.Main.popup;
		// A second Show restarts the popup's time. "Two" is still shown 150 frames later and is
		// gone 60 frames after that.
		popup.Show("One");
		World.Frames(100);
		popup.Show("Two");
		World.Frames(150);
		Assert.True(popup.gameObject.activeSelf);
		World.Frames(60);
		Assert.False(popup.gameObject.activeSelf);

		var shark = BotController.Instance.FindWithKey("Shark");
		// The indicator scales its fill to its value. Hide fades the back sprite out within 20
		// frames.
		shark.indicator.value = 0.5f;
		Assert.Equal(0.5f, shark.indicator.sr_fill.transform.localScale.x);
		shark.indicator.Hide();
		World.Frames(20);
		Assert.True(shark.indicator.sr_back.color.a <= 0);
		// Negative damage raises the indicator to 1 and pops "--10", which is gone within 80
		// frames.
		shark.TakeDamage(-10);
		Assert.Equal(1, shark.indicator.value);
		var text = World.Find("Pool").GetComponentsInChildren<InGamePopup>().Single(p => p.text.text == "--10");
		World.Frames(80);
		Assert.False(text.gameObject.activeSelf);
	}

	[Fact]
	public void Mission_objects_stand_only_on_their_level()
	{
		World.Start(5);
		var soal = Object.FindObjectOfType<SetObjActiveOnLevel>();
		// Mission 5 enables only SaveGroup. Level 3 has no reach centre, and the group offers
		// ReefShark1 for "Shark" and nothing for "Turtle".
		Assert.True(World.Find("SaveGroup").activeSelf);
		Assert.False(World.Find("Battle").activeSelf || World.Find("Calf").activeSelf);
		Assert.Null(soal.GetCenterInReachMission(3));
		Assert.Equal("ReefShark1", soal.FindInMissiongOjectsNPCWithKey("Shark").name);
		Assert.Null(soal.FindInMissiongOjectsNPCWithKey("Turtle"));
	}

	[Fact]
	public void Allies_save_their_ids_and_take_the_first_children_on_load()
	{
		World.Start(0, () =>
		{
			// Saved ids 1 and 3 tame Dolphin2 and Dolphin4. ChildCount 2 makes the first two
			// dolphins children. Taming Dolphin5 appends its id 4 to the saved list.
			PlayerPrefs.SetString("TamedAllies", "1,3");
			PlayerPrefs.SetInt("ChildCount", 2);
			PlayerPrefs.SetInt("GoldCurrent", 0);
		});
		Assert.True(World.Get<Ally>("Dolphin2").ally && World.Get<Ally>("Dolphin4").ally);
		Assert.True(World.Get<Ally>("Dolphin1").child_flag && World.Get<Ally>("Dolphin2").child_flag);
		World.Get<Ally>("Dolphin5").AddToHerd();
		Assert.Equal("1,3,4", PlayerPrefs.GetString("TamedAllies"));
	}
}
