// One test a job (DESIGN.md's list), through the Game scene as example/GameScene builds it.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each fact begins with World.Start and ends with World.NoErrors. In between it drives the scene
/// only through World's taps, frame steps and placements and EngineHost's axes and keys, then reads
/// the results back from the scene, StaticData and PlayerPrefs.
/// </summary>
public class JobTests
{
	/// <summary>
	/// Offset of 6 units along -z. Facts pass target + back and the target to World.Place, so the
	/// player stands 6 units on the -z side of what it is about to act on.
	/// </summary>
	static readonly Vector3 back = Vector3.back * 6;

	[Fact]
	public void Start_loads_progress_sets_the_mission_and_shows_the_tutorial()
	{
		// The callback's PlayerPrefs values must reach the scene: the HUD shows gold 500 and level
		// 2, and mission 5's description is set.
		World.Start(0, () =>
		{
			PlayerPrefs.SetInt("MissionLevel", 5);
			PlayerPrefs.SetInt("GoldCurrent", 500);
			PlayerPrefs.SetInt("PlayerLevel", 2);
			PlayerPrefs.SetInt("TutorialCompleted", 0);
		});

		Assert.Equal("500", World.Text("HUD/Gold"));
		Assert.Equal("2", World.Text("HUD/Level"));
		Assert.Equal("Save the reef: kill 2 sharks", World.Text("Mission/Description"));
		// Mission 5 turns on SaveGroup. With TutorialCompleted at 0 the tutorial opens.
		// MIBEVO_Show is expected to be asked once and not to be set to show on its timer.
		Assert.True(World.Find("SaveGroup").activeSelf);
		Assert.Equal(1, MIBEVO_Show.Instance.asked);
		Assert.False(MIBEVO_Show.Instance.show_on_timer);
		Assert.True(World.Find("Tutorial").activeSelf);
		World.NoErrors();
	}

	[Fact]
	public void Swim_moves_and_turns_with_the_stick_and_the_slider()
	{
		World.Start();
		var player = World.Player;
		// Full right stick for 50 frames turns the player to about 60 degrees of yaw, about 1.2
		// degrees a frame. The step sound stays muted while the player only turns.
		EngineHost.SetAxis("Horizontal", 1);
		World.Frames(50);
		Assert.InRange(player.transform.eulerAngles.y, 59f, 61f);
		Assert.True(player.step_snd.mute);

		EngineHost.SetAxis("Horizontal", 0);
		// Full forward for 50 frames moves the player about 25 units from the start point (0, 90,
		// 0), about 0.5 a frame, and the step sound is heard.
		EngineHost.SetAxis("Vertical", 1);
		World.Frames(50);
		Assert.InRange(Vector3.Distance(player.position, new Vector3(0, 90, 0)), 24f, 26f);
		Assert.False(player.step_snd.mute);

		EngineHost.SetAxis("Vertical", 0);
		// With the stick released, the height slider at 1 lifts the player to a height between 100
		// and 100.6 within 50 frames.
		player.heigth_slider.value = 1;
		World.Frames(50);
		Assert.InRange(player.position.y, 100f, 100.6f);

		// Placed at y 100.5 with the slider at 0, the player must stay exactly where it was put
		// through 20 frames of forward stick.
		player.transform.position = new Vector3(0, 100.5f, 0);
		player.heigth_slider.value = 0;
		EngineHost.SetAxis("Vertical", 1);
		World.Frames(20);
		Assert.Equal(Vector3.zero, player.position - new Vector3(0, 100.5f, 0));
		World.NoErrors();
	}

	[Fact]
	public void Abilities_jump_dash_and_hide_cost_energy_and_cool_down()
	{
		World.Start();
		var player = World.Player;
		player.transform.position = new Vector3(0, 100, 0);
		// The jump leaves energy at 80 and starts the jump button's cooldown. The player is above
		// water 40 frames in and back under by frame 80.
		World.Tap("JumpButton");
		Assert.Equal(80, World.Stat(StatType.energy));
		Assert.False(player.jump_button.isReady);
		World.Frames(40);
		Assert.True(player.AboveWater);
		World.Frames(40);
		Assert.False(player.AboveWater);

		float z = player.position.z;
		// The dash takes 30 energy (80 to 50). Its 25 frames forward cover about 25 units in z,
		// twice the 0.5 a frame of plain swimming.
		World.Tap("DashButton");
		Assert.Equal(50, World.Stat(StatType.energy));
		EngineHost.SetAxis("Vertical", 1);
		World.Frames(25);
		Assert.InRange(player.position.z - z, 24f, 26f);
		EngineHost.SetAxis("Vertical", 0);
		// Right after the dash the button is not interactable, even though energy 50 would pay for
		// another dash.
		Assert.False(player.dash_button.button.interactable);

		// Hide takes another 30 (50 to 20) and switches the colour state to Hide.
		World.Tap("HideButton");
		Assert.Equal(20, World.Stat(StatType.energy));
		Assert.Equal(ColorChanger.State.Hide, player.octopusColorChanger.CurState);
		World.Frames(130);
		// Energy 20 is under the dash's 30 through the hunger ticks too.
		for (int i = 0; i < 130; i++)
		{
			World.Frames(1);
			Assert.False(player.dash_button.button.interactable);
		}
		// After the 130 frames and the 130 in the loop, the colour is Normal again and jump and
		// hide are ready. The energy drain has not led to the lose screen.
		Assert.Equal(ColorChanger.State.Normal, player.octopusColorChanger.CurState);
		Assert.True(player.jump_button.isReady && player.hide_button.isReady);
		Assert.False(World.Find("LoseScreen").activeSelf);
		World.NoErrors();
	}

	[Fact]
	public void Attack_hurts_the_enemy_in_reach_and_a_kill_pays_gold_and_exp()
	{
		World.Start();
		// Exp starts at 90 so that the kill's pay reaches level 2. Dolphin1 joins the herd so that
		// its attacks can be checked as well.
		StaticData.PlayerExp = 90;
		var ally = World.Get<Ally>("Dolphin1");
		ally.AddToHerd();
		var barracuda = World.Get<NPCBehaviour>("Barracuda");
		World.Place(barracuda.transform.position + back, barracuda.transform.position);
		// One tap halves the barracuda's indicator and pops "-20" from the Pool. The player turns
		// to Rage, and the ally starts attacking.
		World.Tap("AttackButton");

		Assert.Equal(0.5f, barracuda.indicator.value, 3);
		Assert.Contains(World.Find("Pool").GetComponentsInChildren<InGamePopup>(), p => p.text.text == "-20");
		Assert.Equal(ColorChanger.State.Rage, World.Player.octopusColorChanger.CurState);
		Assert.True(ally.AttackingEnemy);
		// The ally lowers the indicator to 0.25 only after it is put 4 units above the barracuda.
		// The two frames before that change nothing.
		World.Frames(2);
		Assert.Equal(0.5f, barracuda.indicator.value, 3);
		ally.transform.position = barracuda.transform.position + Vector3.up * 4;
		World.Frames(2);
		Assert.Equal(0.25f, barracuda.indicator.value, 3);

		// The kill pays 30 gold and raises the level to 2. Both show at once in the HUD popup and
		// the gold text.
		World.Kill(barracuda);
		Assert.Equal(30, StaticData.GoldCurrent);
		Assert.Equal(2, StaticData.PlayerLevel);
		Assert.Equal("Level UP!", World.Text("HUD/Popup/Label"));
		Assert.Equal("30", World.Text("HUD/Gold"));

		// The dead enemy gives way to the next one the player strikes.
		var sardine = World.Get<NPCBehaviour>("Sardine");
		// The 50 frames come before the next strike. The loop then keeps the ally on the sardine
		// for up to 60 frames, until the sardine dies.
		World.Frames(50);
		World.Place(sardine.transform.position + back, sardine.transform.position);
		World.Tap("AttackButton");
		for (int i = 0; i < 60 && !sardine.Dead; i++)
		{
			ally.transform.position = sardine.transform.position + Vector3.up * 4;
			World.Frames(1);
		}
		Assert.True(sardine.Dead);
		World.NoErrors();
	}

	[Fact]
	public void Eating_adds_the_food_values_and_single_food_is_used_up()
	{
		World.Start();
		var player = World.Player;
		// Hunger, health and water start at 50. The mussel adds 20 food and 5 health, as the popup
		// text shows, and counts once toward achievement 8.
		player.Stats[StatType.hunger] = 50;
		player.Stats[StatType.health] = 50;
		player.Stats[StatType.water] = 50;
		var mussel = World.Find("Mussel");
		World.Place(mussel.transform.position + back, mussel.transform.position);
		Assert.True(World.Find("EatButton").activeSelf);
		Assert.Same(player.eat_spr, player.btn_eat_image.sprite);
		World.Tap("EatButton");
		World.Frames(1);
		Assert.Equal(70, World.Stat(StatType.hunger));
		Assert.Equal(55, World.Stat(StatType.health));
		Assert.Equal("Health +5 \n Food +20", World.Text("HUD/Popup/Label"));
		Assert.Equal(1, World.Achievement(8));
		// The mussel is destroyed; Unity's overloaded == makes a destroyed object compare equal to
		// null.
		Assert.True(mussel == null);

		var spring = World.Find("Spring");
		World.Place(spring.transform.position + back, spring.transform.position);
		// The eat button shows eat_spr beside food and drink_spr beside the spring.
		Assert.Same(player.drink_spr, player.btn_eat_image.sprite);
		// Two drinks raise water from 50 to 70, and the spring stays active, unlike the single-use
		// mussel.
		World.Tap("EatButton");
		World.Tap("EatButton");
		Assert.Equal(70, World.Stat(StatType.water));
		Assert.True(spring.activeSelf);

		// Food from the spawner is deactivated when eaten, not destroyed.
		Food food = World.SpawnedFood();
		World.Place(food.transform.position + back, food.transform.position);
		World.Tap("EatButton");
		Assert.False(food.gameObject.activeSelf);
		World.NoErrors();
	}

	[Fact]
	public void Survival_hunger_energy_and_oxygen_change_over_time()
	{
		World.Start();
		var player = World.Player;
		// Hunger 1 runs out within 210 frames. Starving then costs 6 health (94, with the bar at
		// 0.94), sets the hunger panic and shows DamagePopup. Meanwhile energy climbs from 50 into
		// the range 51 to 70.
		player.Stats[StatType.hunger] = 1;
		player.Stats[StatType.energy] = 50;
		player.Stats[StatType.water] = 15;
		World.Frames(210);
		Assert.Equal(0, World.Stat(StatType.hunger));
		Assert.Equal(94, World.Stat(StatType.health));
		Assert.Equal(0.94f, player.hp_indicator.fill.fillAmount, 3);
		Assert.True(player.hunger_indicator.Panic);
		Assert.True(World.Find("DamagePopup").activeSelf);
		Assert.InRange(World.Stat(StatType.energy), 51, 70);

		World.Frames(30);
		Assert.False(World.Find("DamagePopup").activeSelf);
		// The damage popup is gone 30 frames later. Thirty frames at y 99.6 then bring water from
		// 15 to 17, which still leaves the water indicator in panic.
		player.transform.position = new Vector3(0, 99.6f, 0);
		World.Frames(30);
		Assert.Equal(17, World.Stat(StatType.water));
		Assert.True(player.water_indicator.Panic);
		World.NoErrors();
	}

	[Fact]
	public void Death_opens_the_lose_screen_and_the_scene_buttons_load_scenes()
	{
		World.Start();
		// 100 damage kills the player. The lose screen opens, time stops, the stick hides,
		// GMHZ_Show is asked once and achievement 5 counts once.
		World.Player.TakeDamege(100);
		Assert.True(World.Find("LoseScreen").activeSelf);
		Assert.Equal(0, Time.timeScale);
		Assert.False(World.Find("Stick").activeSelf);
		Assert.Equal(1, GMHZ_Show.Instance.asked);
		Assert.Equal(1, World.Achievement(5));

		var old = World.Main;
		// Restart must build a new MainConroller, set timeScale back to 1 and close the lose
		// screen.
		World.Tap("RestartButton");
		World.Frames(1);
		Assert.NotSame(old, World.Main);
		Assert.Equal(1, Time.timeScale);
		Assert.False(World.Find("LoseScreen").activeSelf);

		// From mission 0, NextLevel loads mission 1 and saves it as MissionLevel. LoadLast loads
		// HigestLevel, here 5.
		World.Main.NextLevel();
		World.Frames(1);
		Assert.Equal("Eat 2 fish", World.Text("Mission/Description"));
		Assert.Equal(1, PlayerPrefs.GetInt("MissionLevel"));

		StaticData.HigestLevel = 5;
		World.Main.LoadLast();
		World.Frames(1);
		Assert.Equal(5, StaticData.MissionLevel);

		// Pause hides the stick. Play shows it again and restores timeScale 1. Menu leaves a scene
		// with no MainConroller.
		World.Main.Pause();
		Assert.False(World.Find("Stick").activeSelf);
		World.Main.Play();
		Assert.True(World.Find("Stick").activeSelf);
		Assert.Equal(1, Time.timeScale);
		World.Main.Menu();
		World.Frames(1);
		Assert.Null(Object.FindObjectOfType<MainConroller>());
		World.NoErrors();
	}

	[Fact]
	public void Creatures_turn_aggressive_attack_panic_calm_down_and_die()
	{
		World.Start();
		var barracuda = World.Get<NPCBehaviour>("Barracuda");
		var sardine = World.Get<NPCBehaviour>("Sardine");
		// At 20 units the barracuda turns Agressive. Its hits take 5 to 15 health over 150 frames,
		// and about 10 more over the next 60.
		World.Place(barracuda.transform.position + Vector3.back * 20, barracuda.transform.position);
		Assert.Equal(NPCBehaviour.States.Agressive, barracuda.state);
		World.Frames(150);
		Assert.InRange(World.Stat(StatType.health), 85, 95);
		World.Frames(60);
		Assert.InRange(World.Stat(StatType.health), 75, 85);

		// Hiding calms the barracuda back to Idle within 35 frames.
		World.Tap("HideButton");
		World.Frames(35);
		Assert.Equal(NPCBehaviour.States.Idle, barracuda.state);

		World.Place(sardine.transform.position + back, sardine.transform.position);
		// A struck sardine panics and flees more than 5 units within 50 frames.
		World.Tap("AttackButton");
		Assert.Equal(NPCBehaviour.States.Panic, sardine.state);
		var hit_at = sardine.transform.position;
		World.Frames(50);
		Assert.True(Vector3.Distance(sardine.transform.position, hit_at) > 5);

		var shark = BotController.Instance.FindWithKey("Shark");
		// A killed shark plays Die, rises and tilts to 45 degrees on z. It turns into Food with an
		// empty indicator and is deactivated 260 frames after the kill.
		World.Kill(shark);
		Assert.True(Sounder.Instance.IsPlaying("Die"));
		float y = shark.transform.position.y;
		World.Frames(160);
		Assert.True(shark.transform.position.y > y);
		Assert.InRange(shark.transform.eulerAngles.z, 44f, 46f);
		Assert.Equal(InterractableType.Food, shark.interractale_type);
		Assert.Equal(0, shark.indicator.value);
		World.Frames(100);
		Assert.False(shark.gameObject.activeSelf);
		World.NoErrors();
	}

	[Fact]
	public void Spawning_keeps_creatures_around_the_player_and_recycles_far_ones()
	{
		World.Start();
		var bots = BotController.Instance;
		var spawned_at = new System.Collections.Generic.List<float>();
		// OnSpawn records each spawn's distance from the player: five spawns in 900 frames, all 40
		// to 95 units away.
		bots.OnSpawn += food => spawned_at.Add(Vector3.Distance(food.transform.position, World.Player.position));
		World.Frames(900);
		Assert.Equal(5, spawned_at.Count);
		Assert.All(spawned_at, d => Assert.InRange(d, 40, 95));
		// Two fish in range, then plain food (null), a far shark and the scene's creatures.
		Assert.Equal(4, World.Find("Radar").GetComponentsInChildren<Image>().Skip(2).Count(i => i.color.a > 0));

		// After the player jumps 1000 units away, 600 frames later every creature still listed as
		// spawned must be within 150 units of it.
		World.Player.transform.position = new Vector3(1000, 90, 1000);
		World.Frames(600);
		Assert.All(bots.GetSpawnedObjects().Where(n => n != null), n => Assert.InRange(Vector3.Distance(n.transform.position, World.Player.position), 0, 150));

		// Asking for a protected shark sets DotReturnPullWhileNotEated on it, and a second call
		// returns the same shark.
		var shark = bots.FindWithKey("Shark", true);
		Assert.True(shark.DotReturnPullWhileNotEated);
		Assert.Same(shark, bots.FindWithKey("Shark", true));

		int before = bots.GetSpawnedObjects().Count;
		// Key C spawns three more creatures in one frame.
		EngineHost.PressKey(KeyCode.C);
		World.Frames(1);
		Assert.Equal(before + 3, bots.GetSpawnedObjects().Count);

		var garden = World.Find("Garden").transform.position;
		World.Place(garden, garden + Vector3.forward);
		// Standing in the garden brings out three foods at y 0. Eating one leaves two active, and
		// moving 60 units up deactivates all three.
		var foods = World.Find("Pool").GetComponentsInChildren<Food>().Where(f => f.transform.position.y == 0).ToList();
		Assert.Equal(3, foods.Count);
		World.Place(foods[0].transform.position + back, foods[0].transform.position);
		World.Tap("EatButton");
		Assert.Equal(2, foods.Count(f => f.gameObject.activeSelf));
		World.Place(garden + Vector3.up * 60, garden);
		Assert.All(foods, f => Assert.False(f.gameObject.activeSelf));
		World.NoErrors();
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	[InlineData(5)]
	[InlineData(6)]
	[InlineData(7)]
	public void Each_kind_of_mission_runs_to_the_win_screen(int level)
	{
		// Levels 1 to 7 each set a different TaskAction. The switch drives that action to
		// completion, then 160 frames let the win screen open.
		World.Start(level);
		// The rate prompt's count is read before the mission so that it can be compared once the
		// mission is won.
		int asked = AppAdvisory.VSRATE.RateUsManager.asked;
		World.Frames(2);
		Task task = World.Tasks.current_task;
		switch (task.action_req)
		{
			case TaskAction.Eat:
				for (int i = 0; i < 2; i++)
				{
					// Eat: the current task's point is read again on each pass, and its fish is
					// killed and eaten.
					var fish = World.Tasks.current_task.point.GetComponent<NPCBehaviour>();
					World.Kill(fish);
					World.Place(fish.transform.position + back, fish.transform.position);
					World.Tap("EatButton");
				}
				break;
			case TaskAction.Reach:
				// Reach: the player starts 60 units short of the point, faces it and swims forward
				// for 30 frames.
				World.Place(task.point.position + Vector3.back * 60, task.point.position);
				EngineHost.SetAxis("Vertical", 1);
				World.Frames(30);
				break;
			case TaskAction.Kill:
				World.Kill(task.point.GetComponent<NPCBehaviour>());
				break;
			case TaskAction.Bring:
				// Bring: the player meets the calf, then moves to 10 units left of the point and
				// waits 500 frames.
				var calf = World.Find("Calf").transform;
				World.Place(calf.position + back, calf.position);
				World.Frames(60);
				World.Player.transform.position = task.point.position + Vector3.left * 10;
				World.Frames(500);
				break;
			case TaskAction.Save:
				// Save: killing ReefShark1 shows 1/2 progress, and ReefShark2 completes the
				// mission.
				World.Kill(World.Get<NPCBehaviour>("ReefShark1"));
				Assert.Equal("1/2", World.Text("Mission/Progress"));
				World.Kill(World.Get<NPCBehaviour>("ReefShark2"));
				break;
			case TaskAction.EatCertain:
				var turtle = World.Get<NPCBehaviour>("OldTurtle");
				World.Kill(turtle);
				World.Place(turtle.transform.position + back, turtle.transform.position);
				World.Tap("EatButton");
				break;
			case TaskAction.WatchBattle:
				World.Frames(1000);
				break;
		}
		World.Frames(160);

		Assert.True(World.Find("WinScreen").activeSelf);
		// The reward text shows tasks[level].reward. Gold may exceed the reward by up to 60 from
		// kills on the way, and it must be both saved and shown.
		Assert.Equal(World.Tasks.tasks[level].reward.ToString(), World.Text("WinScreen/Reward"));
		// Only level 1 brings HigestLevel to 2. Achievement 0 opens only on level 6. The rate
		// prompt is asked once more only on odd levels above 1.
		Assert.Equal(level == 1 ? 2 : 1, StaticData.HigestLevel);
		Assert.InRange(StaticData.GoldCurrent, World.Tasks.tasks[level].reward, World.Tasks.tasks[level].reward + 60);
		Assert.Equal(StaticData.GoldCurrent, PlayerPrefs.GetInt("GoldCurrent"));
		Assert.Equal(StaticData.GoldCurrent.ToString(), World.Text("HUD/Gold"));
		Assert.Equal(level == 6 ? 1 : 0, World.Achievement(0));
		Assert.Equal(level % 2 == 1 && level > 1 ? asked + 1 : asked, AppAdvisory.VSRATE.RateUsManager.asked);
		// Next moves on to mission level + 1.
		World.Tap("NextButton");
		World.Frames(1);
		Assert.Equal(level + 1, StaticData.MissionLevel);
		World.NoErrors();
	}

	[Fact]
	public void Quest_givers_offer_a_quest_that_pays_on_the_reward_screen()
	{
		World.Start();
		var giver = World.Find("QuestGiver1").transform;
		World.Place(giver.position + back, giver.position);
		Assert.True(World.Find("QuestInfoButton").activeSelf);
		Assert.Equal(giver.GetComponent<QuestGiver>().quest.description, World.Text("QuestPanel/Description"));
		World.Tap("QuestInfoButton");
		// Steps the giver's quest up or down by one until it is "Hunt a fish", choosing the
		// direction by comparing the two quests' indexes in quests.
		while (World.Tasks.closeActiveQuestGiver.quest.description != "Hunt a fish")
			World.Tasks.ChangeQuest(World.Tasks.quests.FindIndex(q => q.description == "Hunt a fish") > World.Tasks.quests.IndexOf(World.Tasks.closeActiveQuestGiver.quest) ? 1 : -1);
		Assert.Equal("Hunt a fish", World.Text("QuestPanel/Description"));

		// Taking the quest makes it the current task and clears the giver's quest point. Killing
		// its target and waiting 160 frames shows the reward of 50 with gold at 60 and stops time
		// until Continue is tapped.
		World.Tap("GetQuestButton");
		Assert.True(World.Tasks.current_task.isQuest);
		Assert.Null(World.Tasks.closeActiveQuestGiver.quest.point);
		Assert.False(World.Find("QuestPanel").activeSelf);
		World.Kill(World.Tasks.current_task.point.GetComponent<NPCBehaviour>());
		World.Frames(160);
		Assert.True(World.Find("QuestReward").activeSelf);
		Assert.Equal("50", World.Text("QuestReward/Reward"));
		Assert.Equal("Hunt a fish", World.Text("QuestReward/Description"));
		Assert.Equal(60, StaticData.GoldCurrent);
		Assert.Equal("60", World.Text("HUD/Gold"));
		Assert.Equal(0, Time.timeScale);
		World.Tap("ContinueButton");
		Assert.Equal(1, Time.timeScale);
		Assert.False(World.Find("QuestReward").activeSelf);
		World.NoErrors();
	}

	[Fact]
	public void Achievements_count_open_once_and_list_in_the_menu()
	{
		World.Start();
		var pearl = World.Find("WhitePearl").transform.position;
		// Coming within 3 units of the white pearl opens achievement 12, and the popup shows its
		// title.
		World.Place(pearl + Vector3.back * 3, pearl);
		Assert.Equal(1, World.Achievement(12));
		Assert.Equal("Pearl Finder", World.Text("AchievementPopup/Label"));
		// One Gourmet increment shows as "1 / 10" in the list of 15 entries, and that entry stays
		// closed.
		AchievementsDataManager.Instance.IncrementAchievmentById(8);

		World.Find("Achievements").SetActive(true);
		var entries = World.Find("Achievements/Container").GetComponentsInChildren<AchievementUIElement>();
		Assert.Equal(15, entries.Length);
		Assert.True(entries[12].openUI.activeSelf);
		Assert.False(entries[8].openUI.activeSelf);
		Assert.Equal("1 / 10", entries[8].closeUI.GetComponent<Text>().text);
		Assert.Equal("Gourmet", entries[8].titleUI.text);

		// After a restart the open event has exactly one listener, so each scene load does not add
		// another handler.
		World.Main.Restart();
		World.Frames(1);
		Assert.Single(AchievementsDataManager.Instance.OnAchievementOpen.GetInvocationList());
		World.NoErrors();
	}

	[Fact]
	public void Allies_are_recruited_bred_follow_fight_and_come_back()
	{
		World.Start();
		var ally = World.Get<Ally>("Dolphin1");
		World.Place(ally.transform.position + back, ally.transform.position);
		Assert.True(World.Find("AllyButton").activeSelf);
		Assert.Equal("Add to pod", World.Text("AllyButton/Label"));
		// Recruiting Dolphin1 saves its id "0" in TamedAllies and shows Herd1.
		World.Tap("AllyButton");
		Assert.True(ally.ally);
		Assert.Equal("0", PlayerPrefs.GetString("TamedAllies"));
		Assert.True(World.Find("Herd1").activeSelf);

		// 300 frames after the player moves to (0, 90, -100), the ally has followed to within 25
		// units.
		World.Player.transform.position = new Vector3(0, 90, -100);
		World.Frames(300);
		Assert.True(Vector3.Distance(ally.transform.position, World.Player.position) < 25);

		World.Place(ally.transform.position + back, ally.transform.position);
		// AddAlly beside an ally that is already tamed breeds a child instead. ChildCount becomes
		// 1, Breed1 shows, achievement 14 counts and Child appears at half scale.
		World.Player.AddAlly();
		Assert.Equal(1, StaticData.ally_info.ChildCount);
		Assert.True(World.Find("Breed1").activeSelf);
		Assert.Equal(1, World.Achievement(14));
		Assert.Equal(0.5f, World.Find("Child").transform.localScale.x, 3);

		var other = World.Get<Ally>("Dolphin2");
		World.Place(other.transform.position + back, other.transform.position);
		// Below level 5, the approach to Dolphin2 gives only the level message.
		Assert.Equal("You must be at lest level 5 to get a new ally", World.Text("HUD/Popup/Label"));
		StaticData.PlayerLevel = 5;
		var spot = other.transform.position;
		// After the level is raised, Dolphin2 is moved out of reach for two frames and back for
		// two more, with Dolphin1 beside the player. The tap then recruits Dolphin2, and
		// ChildCount stays 1.
		other.transform.position += Vector3.up * 50;
		ally.transform.position = World.Player.position + Vector3.left * 3;
		World.Frames(2);
		other.transform.position = spot;
		World.Frames(2);
		World.Tap("AllyButton");
		Assert.True(other.ally);
		Assert.Equal(1, StaticData.ally_info.ChildCount);

		World.Main.Restart();
		World.Frames(2);
		// After a restart both the recruited dolphin and the child come back as allies from the
		// saved data.
		Assert.True(World.Get<Ally>("Dolphin1").ally);
		Assert.True(World.Find("Child").GetComponent<Ally>().ally);
		World.NoErrors();
	}

	[Fact]
	public void Progress_is_saved_loaded_and_shown()
	{
		World.Start();
		// Gold 100 and exp 150 give level 2 with 50 of 200 exp. Health level 3 gives health 130
		// and a next price of 800.
		StaticData.AddGold(100);
		StaticData.AddExp(150);
		StaticData.StatLevels[StatType.health] = 3;
		World.Player.StatIncreased(StatType.health);
		Assert.Equal(130, World.Stat(StatType.health));
		Assert.Equal(800, StaticData.GetUpgradePrice(StatType.health));
		World.Find("Experience").SetActive(true);
		Assert.Equal("50/200", World.Text("Experience/Text"));
		World.Player.statBox.Show();
		Assert.Equal("Level: 2", World.Text("Statistic/Level"));
		Assert.Equal("Health: 130", World.Text("Statistic/Health"));
		World.Find("Experience").SetActive(false);
		// At level 30 the same 50 exp is shown out of 2900.
		StaticData.PlayerLevel = 30;
		World.Find("Experience").SetActive(true);
		Assert.Equal("50/2900", World.Text("Experience/Text"));

		// A plain World.Start resets gold to 0. The next start seeds the prefs, so health level 3
		// again gives 130 and the HUD shows 100 gold.
		World.Start();
		Assert.Equal(0, StaticData.GoldCurrent);
		World.Start(0, () =>
		{
			PlayerPrefs.SetInt("GoldCurrent", 100);
			PlayerPrefs.SetInt("PlayerLevel", 2);
			PlayerPrefs.SetInt("PlayerExp", 50);
			PlayerPrefs.SetInt("HealthLevel", 3);
		});
		Assert.Equal(130, World.Stat(StatType.health));
		Assert.Equal("100", World.Text("HUD/Gold"));
		World.NoErrors();
	}

	[Fact]
	public void World_view_follows_the_surface_the_map_and_the_creatures()
	{
		World.Start();
		World.Frames(1);
		var water = World.Find("Water").transform;
		var music = World.Get<AudioSource>("Camera");
		// Under water the fog is on, the water's y scale is -1, the Underwater clip plays and the
		// sky is off.
		Assert.True(RenderSettings.fog);
		Assert.Equal(-1, water.localScale.y);
		Assert.Equal("Underwater", music.clip.name);
		Assert.False(World.Find("Sky").activeSelf);

		// At y 100.5 the fog goes off, the Abovewater clip plays, the sky shows and the plankton
		// hides.
		World.Player.transform.position = new Vector3(0, 100.5f, 0);
		World.Frames(1);
		Assert.False(RenderSettings.fog);
		Assert.Equal("Abovewater", music.clip.name);
		Assert.True(World.Find("Sky").activeSelf && !World.Find("Plankton").activeSelf);

		World.Player.transform.position = new Vector3(0, 90, 0);
		World.Frames(1);
		// Opening the map shows MapCamera and sets the water's y scale to 1. Closing the map sets
		// it back to -1.
		World.Find("Map").SetActive(true);
		Assert.True(World.Find("MapCamera").activeSelf);
		Assert.Equal(1, water.localScale.y);
		World.Find("Map").SetActive(false);
		Assert.Equal(-1, water.localScale.y);

		// At yaw 90 the radar turns to 90 on z and shows a red blip. The camera's cull distances
		// are the same array that CullDistances holds.
		World.Player.transform.eulerAngles = new Vector3(0, 90, 0);
		World.Frames(2);
		Assert.Equal(90, World.Find("Radar").transform.eulerAngles.z, 1);
		Assert.Contains(World.Find("Radar").GetComponentsInChildren<Image>(), i => i.color == Color.red);
		Assert.Same(World.Get<CullDistances>("Camera").distances, World.Get<Camera>("Camera").layerCullDistances);
		Assert.Equal(2.45f, World.Find("Sign").transform.localScale.x, 2);
		// After 250 frames the Dancer has reached (40, 85, -20), and the sign's arrow points
		// straight at the camera.
		World.Frames(250);
		Assert.True(Vector3.Distance(World.Find("Dancer").transform.position, new Vector3(40, 85, -20)) < 0.1f);
		var arrow = World.Find("Sign/Arrow").transform;
		Assert.Equal(Vector3.zero, arrow.forward - (World.Find("Camera").transform.position - arrow.position).normalized);

		// No creature at the start: the radar still shows the spawned ones, more than it has blips.
		World.Start();
		Object.DestroyImmediate(World.Find("Sardine"));
		Object.DestroyImmediate(World.Find("Barracuda"));
		for (int i = 0; i < 15; i++)
		{
			EngineHost.PressKey(KeyCode.C);
			World.Frames(1);
		}
		Assert.Contains(World.Find("Radar").GetComponentsInChildren<Image>(), i => i.color == Color.green);
		World.NoErrors();
	}

	[Fact]
	public void Sounder_plays_clips_by_name_and_reuses_its_sources()
	{
		World.Start();
		var sounder = Sounder.Instance;
		// Five Hit plays use five child sources, all playing at once. Thirty frames later none is
		// playing Hit.
		sounder.PlayButtonSound();
		Assert.True(sounder.IsPlaying("BtnDown"));
		for (int i = 0; i < 5; i++) sounder.Play("Hit");
		Assert.All(sounder.GetComponentsInChildren<AudioSource>(), s => Assert.True(s.isPlaying));
		Assert.Equal(5, sounder.transform.childCount);
		World.Frames(30);
		Assert.False(sounder.IsPlaying("Hit"));
		World.NoErrors();
	}

	[Fact]
	public void Debug_tools_move_pay_win_and_clear()
	{
		World.Start(3);
		// Mission 3 shows the Debug panel. GetGold sets gold to 10000, and GetMaxLevel leaves the
		// player at level 2.
		var test = Object.FindObjectOfType<TestUI>();
		Assert.True(World.Find("Debug").activeSelf);
		test.GetGold();
		Assert.Equal("10000", World.Text("HUD/Gold"));
		test.GetMaxLevel();
		Assert.Equal(2, StaticData.PlayerLevel);
		test.GoToEast();
		Assert.Equal(World.Find("East").transform.position, World.Player.position);
		World.Tasks.closeActiveQuestGiver = World.Get<QuestGiver>("QuestGiver1");
		World.Get<InputField>("LevelField").text = "0";
		// The field's text "0" picks quests[0] for the nearby giver.
		test.SetSpecificQuestById(World.Get<InputField>("LevelField"));
		Assert.Same(World.Tasks.quests[0], World.Tasks.closeActiveQuestGiver.quest);

		// The teleport puts the player about 14 units from the mission point.
		World.Tasks.TelepotFromMissionTarget();
		Assert.Equal(14, Vector3.Distance(World.Player.position, World.Tasks.current_task.point.position), 1);
		World.Frames(1);
		Assert.Equal(12, EngineHost.Lines.Count);

		var aux = Object.FindObjectOfType<TaskAuxScript>();
		// Mission 0 hides the aux arrow and mission 1 shows it. Standing 10 units from Mother
		// counts as the correct zone.
		aux.SetMission(0);
		Assert.False(aux.arrow.gameObject.activeSelf);
		aux.SetMission(1);
		Assert.True(aux.arrow.gameObject.activeSelf);
		World.Place(World.Find("Mother").transform.position + Vector3.back * 10, World.Find("Mother").transform.position);
		Assert.True(aux.correct_zone);
		var points = Object.FindObjectOfType<MissionaPoints>();
		points.GO = World.Find("Sign");
		// SetToPoint moves points.GO to the position of points["1"].
		points.SetToPoint();
		Assert.Equal(points["1"].position, points.GO.transform.position);

		var allies = Object.FindObjectOfType<AllyController>();
		// MaxAllies saves ids 0 to 4, and ClearAllyData sets ChildCount to 0.
		allies.MaxAllies();
		Assert.Equal("0,1,2,3,4", PlayerPrefs.GetString("TamedAllies"));
		allies.ClearAllyData();
		Assert.Equal(0, PlayerPrefs.GetInt("ChildCount", -1));
		test.Win();
		World.Frames(160);
		Assert.True(World.Find("WinScreen").activeSelf);
		// ClearAll zeroes both saved and shown gold. The private Clear, reached by reflection,
		// then removes the GoldCurrent key.
		test.ClearAll();
		Assert.Equal(0, PlayerPrefs.GetInt("GoldCurrent", -1));
		Assert.Equal("0", World.Text("HUD/Gold"));
		typeof(MainConroller).GetMethod("Clear", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(World.Main, null);
		Assert.False(PlayerPrefs.HasKey("GoldCurrent"));
		World.NoErrors();
	}

	[Fact]
	public void Animation_glue_calls_the_bound_methods()
	{
		World.Start();
		var shark = BotController.Instance.FindWithKey("Shark");
		// Playing the shark's Attack clip leaves the player at 90 health.
		shark.anim.Play("Attack");
		Assert.Equal(90, World.Stat(StatType.health));

		var player = World.Player;
		World.Frames(1);
		// The animation speed is 0.3 while idle and 1 with full forward stick.
		Assert.Equal(0.3f, player.anim.speed, 3);
		EngineHost.SetAxis("Vertical", 1);
		World.Frames(2);
		Assert.Equal(1, player.anim.speed, 3);

		// The jump curves give (0, 0, 10) at the halfway position and (20, 0, 0) as the end
		// rotation.
		Assert.Equal(new Vector3(0, 0, 10), player.jump_curves.GetPosition(0.5f));
		Assert.Equal(new Vector3(20, 0, 0), player.jump_curves.GetRotation(1));
		int calls = 0;
		var events = shark.anim_ref;
		// Init binds two callbacks, and Method2 runs only the second, which adds 10.
		events.Init(() => calls += 1, () => calls += 10);
		events.Method2();
		Assert.Equal(10, calls);
		// Twenty flips must give both sides.
		var flips = Enumerable.Range(0, 20).Select(i => Lib.RND.FlipCoin()).ToList();
		Assert.Contains(true, flips);
		Assert.Contains(false, flips);
		World.NoErrors();
	}
}
