/*
 * Holds the player's progress as static fields: gold, level and experience, stat upgrade levels,
 * ally and child counts, plus the audio clip table. Init must run first: it builds the experience
 * and price tables, the stat dictionary, ally_info and the clips, and then Load fills the values
 * from PlayerPrefs or resets them. Save reads ally_info and StatLevels, so any call that saves,
 * such as AddGold or the AllyInfo setters, needs Init to have run.
 */
using System.Collections.Generic;
using UnityEngine;

public class StaticData {
    public static int GoldCurrent = 1000, PlayerLevel = 1, PlayerExp = 0;
    public static int ExpToFirstLvl = 100, ExpIncrement = 100;
    public static int MissionLevel = 0;
    public static int HigestLevel = 1;
    public static int MaxLevel = 40;
    public static bool TutorialCompleted = true;

    public static int GoldTotal = 0;
    public static int[] GoldToLevel = new int[]{100, 130, 156, 187, 225, 270, 323, 388, 466, 559, 671, 805, 966, 1159, 1391, 1669, 2003, 2403, 2884, 3461, 4153, 4984, 7177, 8612, 10335, 12402, 14882, 17858, 21430};
    /// <summary>
    /// Keyed by the five stat types; each value is the number of upgrades bought, used as an index
    /// into StatUpgradePrices and as a multiplier in GetStatValue.
    /// </summary>
    public static Dictionary<StatType, int> StatLevels;
    public static Dictionary<StatType, int[]> StatUpgradePrices;
    public static Dictionary<string, AudioClip> Audio;

    public static AllyInfo ally_info;
    public static int[] ExpToNewLvl;

    /// <summary>
    /// Adds to both the spendable amount and the lifetime total, then saves at once.
    /// </summary>
    public static void AddGold(int value){
        GoldTotal += value;
        GoldCurrent += value;
        Save ();
    }

    public static void AddExp(int value ) {
        PlayerExp += value;
        // ExpToNewLvl has 29 entries, so level 30 is the last and gains no further level. At most
        // one level is gained per call. Example: level 1, exp 90, add 30 gives 120 ≥ 100, so
        // level 2 with 20 exp.
        if (PlayerLevel <= ExpToNewLvl.Length && PlayerExp >= ExpToNewLvl[PlayerLevel - 1]) 
        {
            PlayerExp -= ExpToNewLvl[PlayerLevel - 1];
            PlayerLevel++;
            Singleton<AchievementsDataManager>.Instance.IncrementAchievmentById(9);
            Singleton<AchievementsDataManager>.Instance.IncrementAchievmentById(10);
            Singleton<AchievementsDataManager>.Instance.IncrementAchievmentById(11);
        }
    }

    /// <summary>
    /// Makes Init do its setup only once per session; later calls return at once.
    /// </summary>
    static bool loaded = false;
    public static void Init() {
        if (loaded)
            return;
        ally_info = new AllyInfo();
        // Entry i is the experience needed to leave level i + 1: 100, 200, and so on up to 2900
        // for level 29.
        ExpToNewLvl = new int[29];
        for (int i = 0; i < ExpToNewLvl.Length; i++)
        {
            ExpToNewLvl[i] = ExpToFirstLvl + ExpIncrement * i;
        }

        StatLevels = new Dictionary<StatType, int>();
        StatLevels.Add(StatType.health, 0);
        StatLevels.Add(StatType.energy, 0);
        StatLevels.Add(StatType.hunger, 0);
        StatLevels.Add(StatType.water, 0);
        StatLevels.Add(StatType.attack, 0);
        StatUpgradePrices = new Dictionary<StatType, int[]>();

        StatUpgradePrices.Add(StatType.health, new int[] { 200, 300, 400, 500, 600, 700, 800, 900, 1000, 1100, 1200 });
        StatUpgradePrices.Add(StatType.energy, new int[] { 200, 300, 400, 500, 600, 700, 800, 900, 1000, 1100, 1200});
        StatUpgradePrices.Add(StatType.hunger, new int[] { 200, 300, 400, 500, 600, 700, 800, 900, 1000, 1100, 1200});
        StatUpgradePrices.Add(StatType.water, new int[] { 200, 300, 400, 500, 600, 700, 800, 900, 1000, 1100, 1200});
        StatUpgradePrices.Add(StatType.attack, new int[] { 200, 300, 400, 500, 600, 700, 800, 900, 1000, 1100, 1200});
        // Overwrites the literal prices with 200 × (i + 1), so each stat costs 200, 400, and so on
        // up to 2200 over its 11 upgrades.
        foreach (var item in StatUpgradePrices)
        {
            for (int i = 0; i < item.Value.Length; i++)
            {
                item.Value[i] = 200 * (i + 1);
            }
        }
        InitAudio();
        // Load writes into StatLevels and ally_info, so both must exist before this call.
        Load ();
        loaded = true;
    }

    /// <summary>
    /// Tracks how many allies and children the player has and how many the current level allows;
    /// each threshold array gives the player level that unlocks one more slot.
    /// </summary>
    public class AllyInfo {

        int ally_count;
        int child_count;

        public readonly int[] levels_to_ally = new int[] { 0, 5, 10, 15, 20, 25, 30 };
        public readonly int[] levels_to_child = new int[] { 0, 5, 10, 15, 20, 25, 30 };

        public AllyInfo() {

        }

        /// <summary>
        /// Sets both counts without saving, for use while loading, unlike the property setters,
        /// which save on every change.
        /// </summary>
        public void Init(int ally_count, int child_count) {
            this.ally_count = ally_count;
            this.child_count = child_count;
        }

        public int AllyCount {
            get { return ally_count; }
            set {
                ally_count = value;
                StaticData.Save();
            }
        }
        public int ChildCount {
            get { return child_count; }
            set {
                child_count = value;
                StaticData.Save();
            }
        }

        /// <summary>
        /// Counts thresholds ≤ PlayerLevel: level 1 gives 1, level 12 gives 3. At level 30 or more
        /// every threshold is passed, so all of them are counted.
        /// </summary>
        public int ChildCapacity {
            get {
                for (int i = 0; i < levels_to_child.Length; i++) {
                    if (levels_to_child[i] > StaticData.PlayerLevel)
                        return i;
                }
                return levels_to_child.Length;
            }
        }

        /// <summary>
        /// Same count as ChildCapacity, over levels_to_ally: level 1 gives 1, and level 5 gives 2.
        /// </summary>
        public int AllyCapacity {
            get {
                for (int i = 0; i < levels_to_ally.Length; i++) {
                    if (levels_to_ally[i] > StaticData.PlayerLevel)
                        return i;
                }
                return levels_to_ally.Length;
            }
        }

        public bool ChildAllowed {
            get { return child_count < ChildCapacity; }
        }

        public bool AllyAllowed {
            get { 
                Debug.Log("Test for ally allowed: " + (ally_count < AllyCapacity));
                return ally_count < AllyCapacity; 
            }
        }

        /// <summary>
        /// Index AllyCapacity is the first threshold above the player level: level 12 gives
        /// capacity 3, so the next slot opens at level 15.
        /// </summary>
        public int NextAllyLevel{
            get{ return levels_to_ally [AllyCapacity]; }
        }

        public int NextChildLevel{
            get{
                return levels_to_child [ChildCapacity];
            }
        }


    }

	/// <summary>
	/// The price is indexed by the stat's current level: level 0 costs 200 and level 3 costs 800.
	/// The table has 11 entries, for levels 0 through 10.
	/// </summary>
	public static int GetUpgradePrice(StatType type)
	{
        Debug.Log("Try to get stat of upgrade a " + type.ToString() + "at lvl " + StatLevels[type].ToString());
		return StatUpgradePrices[type][StatLevels[type]];
	}

	/// <summary>
	/// Each stat grows linearly from its base: health at level 3 is 100 + 3 × 10 = 130, energy at
	/// level 3 is 160, and attack at level 3 is 20 + 6 = 26. A type not listed gives 0.
	/// </summary>
	public static int GetStatValue(StatType type)
	{
		int value = 0;
		switch (type) 
		{
            case StatType.health:
				value = 100 + StatLevels[type] * 10;
				break;
            case StatType.energy:
				value = 100 + StatLevels[type] * 20;
				break;
            case StatType.hunger:
				value = 100 + StatLevels[type] * 10;
				break;
            case StatType.water:
				value = 100 + StatLevels[type] * 20;
				break;
            case StatType.attack:
				value = 20 + StatLevels[type] * 2;
				break;
		}
		return value;
	}

    /// <summary>
    /// Loads every AudioClip under the Resources folder "sound", keyed by clip name; Dictionary.Add
    /// throws if two clips share a name, and Sounder looks clips up by these names.
    /// </summary>
    static void InitAudio()
    {
        Audio = new Dictionary<string, AudioClip>();
        string folder = "sound";
        AudioClip[] resources = Resources.LoadAll<AudioClip>(folder);
        foreach (var item in resources) {
            Audio.Add(item.name, item);
        }
    }

    public static void Save() {
		PlayerPrefs.SetInt("GoldCurrent", GoldCurrent);
        PlayerPrefs.SetInt("GoldTotal", GoldTotal);
        PlayerPrefs.SetInt("PlayerLevel", PlayerLevel);
        PlayerPrefs.SetInt("PlayerExp", PlayerExp);
		PlayerPrefs.SetInt("HigestLevel", HigestLevel);
		PlayerPrefs.SetInt("MissionLevel", MissionLevel);

        PlayerPrefs.SetInt("TutorialCompleted", TutorialCompleted ? 1 : 0);

        PlayerPrefs.SetInt("ChildCount", ally_info.ChildCount);
        PlayerPrefs.SetInt("AllyCount", ally_info.AllyCount);

        PlayerPrefs.SetInt("HealthLevel", StatLevels[StatType.health]);
        PlayerPrefs.SetInt("EnergyLevel", StatLevels[StatType.energy]);
        PlayerPrefs.SetInt("HungerLevel", StatLevels[StatType.hunger]);
        PlayerPrefs.SetInt("WaterLevel", StatLevels[StatType.water]);
        PlayerPrefs.SetInt("AttackLevel", StatLevels[StatType.attack]);
    }

    public static void Load() {
        // GoldCurrent marks a save; without it the defaults are written, which also creates the
        // keys for the next run.
        if( !PlayerPrefs.HasKey("GoldCurrent") ){
            LoadDefault();
            return;
        }
        // GetInt without a default returns 0 for any missing key.
        GoldCurrent = PlayerPrefs.GetInt("GoldCurrent");
        GoldTotal = PlayerPrefs.GetInt("GoldTotal");
        PlayerLevel = PlayerPrefs.GetInt("PlayerLevel");
        PlayerExp = PlayerPrefs.GetInt("PlayerExp");
        HigestLevel = PlayerPrefs.GetInt("HigestLevel");
        MissionLevel = PlayerPrefs.GetInt("MissionLevel");

        TutorialCompleted = PlayerPrefs.GetInt("TutorialCompleted") == 1;

        ally_info.Init(PlayerPrefs.GetInt("AllyCount", 0), PlayerPrefs.GetInt("ChildCount", 0));

        StatLevels[StatType.health] = PlayerPrefs.GetInt("HealthLevel");
        StatLevels[StatType.energy] = PlayerPrefs.GetInt("EnergyLevel");
        StatLevels[StatType.hunger] = PlayerPrefs.GetInt("HungerLevel");
        StatLevels[StatType.water] = PlayerPrefs.GetInt("WaterLevel");
        StatLevels[StatType.attack] = PlayerPrefs.GetInt("AttackLevel");
    }

    /// <summary>
    /// Resets progress to a new game and saves it; TutorialCompleted is left as it is and saved
    /// with the rest.
    /// </summary>
    public static void LoadDefault() {
        GoldCurrent = 0;
        GoldTotal = 0;
        PlayerLevel = 1;
        PlayerExp = 0;
        HigestLevel = 1;
        MissionLevel = 0;
        ally_info.Init(0, 0);
        StatLevels[StatType.health] = 0;
        StatLevels[StatType.energy] = 0;
        StatLevels[StatType.hunger] = 0;
        StatLevels[StatType.water] = 0;
        StatLevels[StatType.attack] = 0;
        Save();
    }
}
