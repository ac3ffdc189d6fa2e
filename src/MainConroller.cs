/*
 * Runs a game session. Awake initialises the data, pool, bot, player, ally and task systems in
 * order, loads the current mission, and subscribes to achievements, task completion and kills.
 * Finishing a regular mission triggers achievements at set levels, shows the win screen, may
 * advance the highest level and grants gold and experience. Finishing a quest shows a reward
 * screen and pauses. Pause, Play and the scene-loading methods switch the time scale and the
 * joystick, saving progress where needed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.CrossPlatformInput;
using System;


/// <summary>
/// ThreadStatic gives each thread its own lazily created System.Random, seeded from tick count and
/// thread id so threads started together get different seeds.
/// </summary>
public static class ThreadSafeRandom
{
    [System.ThreadStatic]
    private static System.Random Local;

    public static System.Random ThisThreadsRandom
    {
        get { return Local ?? (Local = new System.Random(System.Environment.TickCount * 31 + System.Threading.Thread.CurrentThread.ManagedThreadId)); }
    }
}

static class MyExtensions
{
    /// <summary>
    /// Fisher–Yates shuffle in place: n walks down from the end, swapping each slot with a random
    /// one at or before it. For three items n=2 picks k in 0..2, then n=1 picks k in 0..1; empty
    /// and single-item lists are left as they are.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = ThreadSafeRandom.ThisThreadsRandom.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}

public class MainConroller : MonoBehaviour {

    private static MainConroller instasne = null;

    public static MainConroller Instance
    {
        get
        {
            // Found once and cached; while none exists, each access searches the scene again.
            if (instasne == null)
            { 
                instasne = FindObjectOfType<MainConroller>();
            }
            return instasne;
        }
    }

    public PlayerController player;
    public MonoPull pull;
    public BotController spawn_controller;
    public TaskController task_controller;
    public PopupInfo popup;
    public PopupInfo newAchievementPop;
    public Text gold;
    public Text lvl;
    public AllyController ally_controller;
    public MobileControlRig MCR;
    public Transform water;
    public WinScreen win_screen;
    public GameObject lose_screen;
    public QuestRewardScreen questRewardInfo;
    public TutorialController Tutor;

    AchievementsDataManager.AchievementOpen on_achievement_open;

    public void Awake()
    {
        // StaticData is initialised before the systems that read it, and the task is set only
        // after task_controller.Init.
        StaticData.Init();
        pull.Init();
        spawn_controller.Init();
        spawn_controller.OnDeath += RewardForKill;
        player.Init();
        ally_controller.Init();
        task_controller.Init();
        task_controller.SetTask(StaticData.MissionLevel); 


        if (AchievementsDataManager.Instance == null)
        {
            Debug.Log("Should create ach data auto");
        }
        newAchievementPop.gameObject.SetActive(false);
        // The handler is kept in a field so OnDestroy can remove the same delegate.
        AchievementsDataManager.Instance.OnAchievementOpen += on_achievement_open = (string achTitle) => { 
                newAchievementPop.Show(achTitle); 
        };

        task_controller.OnComplete += () => { 
            StartCoroutine(CompleteMission());
        };

        gold.text = StaticData.GoldCurrent.ToString();
        lvl.text = StaticData.PlayerLevel.ToString();

        // Timer-driven showing is on only for mission 0.
        MIBEVO_Show.Instance.show_on_timer = StaticData.MissionLevel == 0;
        MIBEVO_Show.Instance.ShowNow();

        // A missing key defaults to 1, so the tutorial shows only when the key was stored as 0.
        int tutorialStatus = PlayerPrefs.GetInt("TutorialCompleted", 1);

        if (tutorialStatus == 0)
        {
            Tutor.Show();
        }
    }

    IEnumerator CompleteMission()
    {
        if (task_controller.current_task.isQuest == false)
        {
            switch (StaticData.MissionLevel)
            {
                // Achievement ids 0 to 4 are incremented on finishing missions 6, 14, 20, 27 and
                // 33; other missions add none.
                case 6:
                    AchievementsDataManager.Instance.IncrementAchievmentById(0);
                    break;
                
                case 14:
                    AchievementsDataManager.Instance.IncrementAchievmentById(1);
                    break;
                
                case 20:
                    AchievementsDataManager.Instance.IncrementAchievmentById(2);
                    break;

                case 27:
                    AchievementsDataManager.Instance.IncrementAchievmentById(3);
                    break;

                case 33:
                    AchievementsDataManager.Instance.IncrementAchievmentById(4);
                    break;
            }



            // WaitForSeconds uses scaled time, so this wait stalls while timeScale is 0.
            yield return new WaitForSeconds(3);

            if (StaticData.MissionLevel == 3 || StaticData.MissionLevel == 5  || StaticData.MissionLevel == 7)
                AppAdvisory.VSRATE.RateUsManager.ShowRateUsMessage();

            win_screen.Show(task_controller.Current_task.reward);

            // The highest reached level advances only when replaying the frontier mission, not an
            // earlier one, and never past the last mission.
            if (StaticData.MissionLevel == StaticData.HigestLevel && StaticData.HigestLevel < StaticData.MaxLevel)
            {
                StaticData.HigestLevel++;
            }

            // Gold equals the task reward and experience is a flat 50; the labels are refreshed
            // afterwards because AddExp may raise the level.
            StaticData.AddGold(task_controller.Current_task.reward);
            StaticData.AddExp(50);
            gold.text = StaticData.GoldCurrent.ToString();
            lvl.text = StaticData.PlayerLevel.ToString();
            
            StaticData.Save();

            MIBEVO_Show.Instance.ShowNow();
        }
        else
        {
            // Quests described as Survive! get no reward screen or payout here.
            if (task_controller.current_task.description != "Survive!")
            {
                yield return new WaitForSeconds(3);
                questRewardInfo.ShowQuestRewardScreen(task_controller.current_task.reward.ToString(), task_controller.current_task.description);
                StaticData.AddGold(task_controller.Current_task.reward);
                StaticData.AddExp(50);
                gold.text = StaticData.GoldCurrent.ToString();
                lvl.text = StaticData.PlayerLevel.ToString();

                StaticData.Save();
                MIBEVO_Show.Instance.ShowNow();
                // Time stays frozen after the reward screen opens until Play is called.
                Pause();
            }
        }
        
    }

    void RewardForKill(NPCBehaviour sender)
    {
        // Kills of NPCs in the NPCBattler state pay nothing.
        if (sender.state == NPCBehaviour.States.NPCBattler) return;

        Debug.Log("Called reward for kill");

        // The level is read before the payout so a level-up caused by AddExp can be detected; gold
        // and experience both equal the NPC's reward.
        int last_level = StaticData.PlayerLevel;

        StaticData.AddGold(sender.reward);
        StaticData.AddExp(sender.reward);

        if (StaticData.PlayerLevel > last_level)
        {
            if (StaticData.MissionLevel == 0)
            {
                MIBEVO_Show.Instance.ShowNow();
            }
	 
            popup.Show("Level UP!");

        }

        gold.text = StaticData.GoldCurrent.ToString();
        lvl.text = StaticData.PlayerLevel.ToString();

        InGamePopup inGP = pull.Pop("Popup").GetComponent<InGamePopup>();
        inGP.Show(player.transform.position, Color.yellow, "+" + sender.reward.ToString());
        // Moves the popup 12 units along the player's own forward axis.
        inGP.transform.Translate(0, 0, 12, player.transform);
     
    }

    public void Pause() {
        MCR.ShowStick(false);
        // A timeScale of 0 halts physics and scaled-time waits until Play restores 1.
        Time.timeScale = 0;
    }

    public void Play(bool showStick = true)
    {
        if (showStick)
        {
            MCR.ShowStick(true);
        }
        
        Time.timeScale = 1;
    }

    public void Restart()
    {
        // timeScale persists across scene loads, so it is reset first; the stick stays hidden.
        Play(false);
        SceneManager.LoadScene("Game");
    }

    public void Menu()
    {
        Play(false);
        SceneManager.LoadScene("Menu");
    }

    public void NextLevel()
    {
        Play(false);
        // Stops at MaxLevel, so on the last mission this reloads the same mission.
        if (StaticData.MissionLevel < StaticData.MaxLevel)
            StaticData.MissionLevel++;
        StaticData.Save();
        SceneManager.LoadScene("Game");
    }

    [ContextMenu("LoadHigest")]
    public void LoadLast()
    {
        StaticData.MissionLevel = StaticData.HigestLevel;
        SceneManager.LoadScene("Game");
    }

    [ContextMenu("Clear")]
    private void Clear()
    {
        // Erases every PlayerPrefs key, including the tutorial flag read in Awake.
        PlayerPrefs.DeleteAll();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // This callback fires both on pausing and on resuming, so progress is saved at each.
        StaticData.Save();
    }

    private void OnApplicationQuit()
    {
        StaticData.Save();
    }

    /// <summary>
    /// The achievements manager outlives the scene, so the popup's handler leaves with it.
    /// </summary>
    private void OnDestroy()
    {
        AchievementsDataManager.Instance.OnAchievementOpen -= on_achievement_open;
    }

}
