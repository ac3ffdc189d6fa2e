/*
 * Runs the active mission and counts its progress. SetTask copies a task or quest into
 * current_task, shows its text, chooses a target point and radius, and moves this object's
 * SphereCollider onto that point. The bot death and eat handlers subscribed in Init, and
 * ItemEated, lower the matching pair's count and call Progress. Progress reports done against
 * total and raises OnComplete at zero. The trigger callbacks track whether the player is inside
 * the zone, and a coroutine keeps the collider on a moving point. The context-menu methods build
 * the task list from a text asset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using System.Collections;

public class TaskController : MonoBehaviour {

        /// <summary>
        /// A copy of the chosen task. Its pairs are shared with the stored task and counted down as
        /// events arrive.
        /// </summary>
        public Task current_task;
        public List<Task> tasks;
        public List<Task> quests;
        /// <summary>
        /// Raised by Progress when every count reaches zero, by a Reach entry, by CheckForReach,
        /// and by CompleteMission.
        /// </summary>
        public event Action OnComplete;
        public PopupInfo popup;
        public MissionBox task_box;
        public Button showQuestInfoButton;
        public Button getQuestButton;
        public Text questDescription;
        public Transform arrow;
        public MissionaPoints MP;

        public void CompleteMission()
        {
            if (OnComplete != null)
                OnComplete();
        }

        /// <summary>
        /// Entry 0 is the "[0] Survive!" task that ParseMissions puts first. SetTask(0) turns on
        /// the quest marks and deals out quests instead of setting a target.
        /// </summary>
        public void SetSurvivalTask()
        {
            SetTask(0);
        }

        private Vector3 tmpVect3;
        /// <summary>
        /// The sum of the counts when the task was set. Progress uses it as the fixed total.
        /// </summary>
        private int total_req;
        /// <summary>
        /// Set and cleared by OnTriggerEnter and OnTriggerExit. It is true while the player is
        /// inside this object's sphere.
        /// </summary>
        private bool correct_zone;
        public MissionParseKeyValuePairs MPKVP;

		public InputField lvlFiled;

        public SetObjActiveOnLevel SOAL;
        public GameObject FollowNPC;
        public QuestGiver[] questGivers;
        public GameObject[] questMarks;
        public QuestGiver closeActiveQuestGiver;
        public GameObject targetMark;
        /// <summary>
        /// Shuffles quests in place, then gives giver i the quest at index i. quests must have at
        /// least as many entries as questGivers has.
        /// </summary>
        public void SetQuestGivers()
        {
            MyExtensions.Shuffle(quests);

            for(int i = 0; i < questGivers.Length; i++)
            {
                questGivers[i].quest = quests[i];
            }
        }

        /// <summary>
        /// Moves the nearby giver through the quest list by delta. For example, the current quest
        /// at index 2 with delta -1 becomes index 1. An index out of range keeps the current quest,
        /// but the description is still refreshed. A quest not found in the list gives -1, so delta
        /// 1 selects index 0.
        /// </summary>
        public void ChangeQuest(int delta)
        {
            int currQuestIndex = quests.FindIndex(x => x == closeActiveQuestGiver.quest) + delta;

            if (currQuestIndex < quests.Count && currQuestIndex >=0)
                closeActiveQuestGiver.quest = quests[quests.FindIndex(x => x == closeActiveQuestGiver.quest) + delta];

            questDescription.text = closeActiveQuestGiver.quest.description;
        }

        /// <summary>
        /// Marks every quest isQuest so that Copy carries the flag. It then subscribes to bot
        /// events, so counting only starts after this call.
        /// </summary>
        public void Init()
        {
            foreach(Task q in quests)
            {
                q.isQuest = true;
            }

            BotController.Instance.OnDeath += (obj) =>
            {
                if ((current_task.action_req == TaskAction.Kill || current_task.action_req == TaskAction.Save))
                {
                    // Intersect keeps the order of the task's pair keys, so the first pair in list
                    // order that the bot carries is the one that counts.
                    string[] keys_in_task = current_task.task_keys_values.Select(x => x.task_key).Intersect(obj.task_keys).ToArray();
                    Task.TaskKeyValuePair kvp = (keys_in_task.Length == 0) ? null :  current_task.task_keys_values.First(x => x.task_key == keys_in_task[0]);

                    if (kvp != null && kvp.value > 0)
                    {
                        if (current_task.ZoneReq || !current_task.ZoneReq)
                        {
                            // && binds tighter than ||, so a Kill task counts every matching
                            // death, while a Save task counts only a bot flagged isQuest.
                            if (current_task.action_req == TaskAction.Kill ||
                                current_task.action_req == TaskAction.Save && obj.isQuest)
                            {
                                kvp.value--;
                                Progress();
                            }

                            // While a count remains, the point is retargeted to the next bot with
                            // the same key (Kill) or to the next mission NPC (Save). The coroutine
                            // then moves the collider to it.
                            if (kvp.value != 0)
                            {
                                if (current_task.action_req == TaskAction.Kill)
                                {
                                    NPCBehaviour bot = MainConroller.Instance.spawn_controller.FindWithKey(kvp.task_key, true);

									if (bot)
                                    {
                                        Current_task.point = bot.transform;
                                        bot.DotReturnPullWhileNotEated = true;
                                    }
                                }
                                else if (current_task.action_req == TaskAction.Save)
                                {
                                    Transform npc = MainConroller.Instance.task_controller.SOAL.FindInMissiongOjectsNPCWithKey(kvp.task_key);

                                    if (npc)
                                       Current_task.point = npc.transform;
                                }
                            }
                        }
                    }
                }
            };

            BotController.Instance.OnEated += (obj) => {

				if (current_task.action_req == TaskAction.Eat)
				{
					// FirstOrDefault gives null for a bot with none of the task's keys, so such a
					// bot is ignored.
					Task.TaskKeyValuePair kvp = current_task.task_keys_values.FirstOrDefault(x => obj.task_keys.Contains(x.task_key));

                    if (kvp != null && kvp.value > 0)
                    {
                        if (current_task.ZoneReq || !current_task.ZoneReq)
                        {
                            
                            // The eaten bot is made kinematic and released from the pull before it
                            // is counted.
                            NPCBehaviour bot = obj.GetComponent<NPCBehaviour>();

                            if (bot)
                            {
                                bot.DotReturnPullWhileNotEated = false;
                                bot.GetComponent<Rigidbody>().isKinematic = true;

                            }

                            kvp.value--;
                            Progress();

                            if(kvp.value != 0)
                            {
                                NPCBehaviour next = MainConroller.Instance.spawn_controller.FindWithKey(kvp.task_key, true);

								if (next)
                                {
                                    Current_task.point = next.transform;
                                    next.DotReturnPullWhileNotEated = true;
                                }
                            }
                        }
                    }
				}

                    // Any matching eaten bot is frozen, but only a bot flagged isQuest lowers the
                    // count.
                    if(current_task.action_req == TaskAction.EatCertain)
                    {
                        Task.TaskKeyValuePair kvp = current_task.task_keys_values.FirstOrDefault(x => obj.task_keys.Contains(x.task_key));

                        if (kvp != null && kvp.value > 0)
                        {

                            if (current_task.ZoneReq || !current_task.ZoneReq)
                            {
                                NPCBehaviour bot = obj.GetComponent<NPCBehaviour>();

                                if(bot)
                                {
                                    bot.DotReturnPullWhileNotEated = false;
                                    bot.GetComponent<Rigidbody>().isKinematic = true;
                                }

                                if (bot && bot.isQuest)
                                {
                                    kvp.value--;
                                    Progress();
                                }

                                if (kvp.value != 0)
                                {
                                    Transform next = MainConroller.Instance.task_controller.SOAL.FindInMissiongOjectsNPCWithKey(kvp.task_key);

                                    if (next)
                                        Current_task.point = next.transform;
                                }
                            }
                        }
                    }
            };

            // Looked up at run time here, so this replaces whatever SOAL held before.
            SOAL = FindObjectOfType<SetObjActiveOnLevel>();
        }

        /// <summary>
        /// Counts food eaten directly rather than through the bot events.
        /// </summary>
        public void ItemEated(Food obj)
        {
            if(current_task.action_req == TaskAction.Eat)
            {               
               // Food whose keys are not the task's gives no pair and counts for nothing.
               Task.TaskKeyValuePair kvp = current_task.task_keys_values.FirstOrDefault(x => obj.task_keys.Contains(x.task_key));
               if(kvp != null && kvp.value > 0) {
                    // correct_zone comes from the triggers, so when the task has a zone, food
                    // eaten outside the sphere does not count.
                    if(current_task.ZoneReq && correct_zone || !current_task.ZoneReq) {
                        kvp.value--;
                        Progress(); 
                    }
                }
            }

            if (current_task.action_req == TaskAction.EatCertain)
            {
                NPCBehaviour bot = obj.GetComponent<NPCBehaviour>();

                if(bot != null && bot.isQuest)
                {
                    // First has no default, so for a quest bot the food must carry one of the
                    // task's keys.
                    Task.TaskKeyValuePair kvp = current_task.task_keys_values.First(x => obj.task_keys.Contains(x.task_key));

                    if (kvp != null && kvp.value > 0)
                    {
                        if (current_task.ZoneReq || !current_task.ZoneReq)
                        {
                            kvp.value--;

                            Debug.Log("Progress of eating certain food");
                            Progress();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works on a Copy of the quest, so the stored quest keeps its point; the Copy shares the
        /// pair objects, so progress still changes the counters of the stored quest itself.
        /// </summary>
        public void SetTask(Task task)
        {
            foreach (GameObject q in questMarks)
                q.SetActive(false);

            current_task = task.Copy();
            // The total is taken before the first Progress call, so the box starts at 0 of total.
            // A total of 0 raises OnComplete at once.
            total_req = current_task.TotalReq;

            task_box.SetText(current_task.description);
            popup.Show(current_task.description);
            arrow.gameObject.SetActive(true);

            // Reach and Bring have no counter. Their completion comes from the trigger or from
            // outside callers.
            if (current_task.action_req == TaskAction.Reach || current_task.action_req == TaskAction.Bring)
                task_box.HideProgress();
            else
                Progress();

            // For WatchBattle and Save the point is a template that is cloned below, so the
            // template itself stays hidden.
            if (current_task.point != null &&
                current_task.action_req != TaskAction.WatchBattle && current_task.action_req != TaskAction.Save)
                current_task.point.gameObject.SetActive(true);


            if(current_task.action_req == TaskAction.WatchBattle)
            {
                // Clones the battle template at the template's position and rotation. The point is
                // then aimed at its NPCBattle child.
                current_task.point = Instantiate(current_task.point.gameObject, current_task.point.transform.position, current_task.point.transform.rotation).transform;
                current_task.point.gameObject.SetActive(true);
            }

            if (current_task.action_req == TaskAction.WatchBattle)
            {
                current_task.point = current_task.point.GetComponentInChildren<NPCBattle>().transform;
            }

            Task.TaskKeyValuePair kvPair = null;

            if (Current_task.task_keys_values.Count != 0)
            {
                kvPair = Current_task.task_keys_values[0];
            }

            if (kvPair != null)
            {
                if ((current_task.action_req == TaskAction.Eat) ||
                    current_task.action_req == TaskAction.Kill)
                {
                    NPCBehaviour bot = MainConroller.Instance.spawn_controller.FindWithKey(kvPair.task_key, true);

					if (bot)
                    {
                        Current_task.point = bot.transform;
                        Current_task.radius = bot.InteractableTrigger.radius;
                        bot.DotReturnPullWhileNotEated = true;
                    }
                }
                
                if (current_task.action_req == TaskAction.Save)
                {

                    // Clones the Save template. The point becomes the first child NPC whose first
                    // key equals the task's first key, with radius 5. If no child matches, the
                    // point stays on the clone.
                    current_task.point = Instantiate(current_task.point.gameObject, current_task.point.transform.position, current_task.point.transform.rotation).transform;
                    current_task.point.gameObject.SetActive(true);

                    List<NPCBehaviour> list = current_task.point.GetComponentsInChildren<NPCBehaviour>().ToList();

                    foreach (NPCBehaviour npc in list)
                    {
                        if (npc.task_keys[0] == current_task.task_keys_values[0].task_key)
                        {
                            Current_task.point = npc.trans;
                            Current_task.radius = 5;

                            break;
                        }
                    }
                }

                // Example: a count of 3 with SOAL.GetRadius() returning 10 gives a radius of 30.
                if (current_task.action_req == TaskAction.Reach)
                    Current_task.radius = kvPair.value * SOAL.GetRadius();

                if (current_task.action_req == TaskAction.Bring)
                    current_task.radius = 20;

				// The marker is attached to the target and floats 80 units above it in local
				// space.
				targetMark.transform.SetParent (current_task.point);
				targetMark.transform.localPosition = new Vector3 (0, 80, 0);
                targetMark.SetActive(true);
            }

            if (current_task.ZoneReq)
            {
                // The trigger sphere is sized to the zone and placed on the target. This is what
                // makes OnTriggerEnter and OnTriggerExit fire for this task.
                GetComponent<SphereCollider>().radius = current_task.radius;
                transform.position = current_task.point.position;

                // Started by name after stopping an earlier run, so only one loop follows the point.
                StopCoroutine("cr_FollowDestination");
                StartCoroutine("cr_FollowDestination");
                arrow.gameObject.SetActive(true);
            }
        }
        
        /// <summary>
        /// Same flow as SetTask(Task), but it reads from tasks by index. ID 0 hides the arrow and
        /// the marker, deals quests and returns before any target is chosen.
        /// </summary>
        public void SetTask(int ID)
        {
            current_task = tasks[ID].Copy(); 
            total_req = current_task.TotalReq;
            
            task_box.SetText(current_task.description);
            popup.Show(current_task.description);

            foreach (GameObject q in questMarks)
                q.SetActive(ID == 0);


            if (ID == 0)
            {
                targetMark.SetActive(false);
                arrow.gameObject.SetActive(false);
                SetQuestGivers();
                return;
            }

            else {
                arrow.gameObject.SetActive(true);
            }

            if (current_task.action_req == TaskAction.Reach || current_task.action_req == TaskAction.Bring)
                task_box.HideProgress();
            else
                Progress();

            if (current_task.point != null)
                current_task.point.gameObject.SetActive(true);

            Task.TaskKeyValuePair kvPair = null;

            if (Current_task.task_keys_values.Count != 0)
            {
                kvPair = Current_task.task_keys_values[0];
            }           

            if (kvPair != null)
            {
                
                if ((current_task.action_req == TaskAction.Eat) ||
                    current_task.action_req == TaskAction.Kill)
                {
                    NPCBehaviour bot = MainConroller.Instance.spawn_controller.FindWithKey(kvPair.task_key, true);

					if (bot)
                    {
                        Current_task.point = bot.transform;
                        Current_task.radius = bot.InteractableTrigger.radius;
                        bot.DotReturnPullWhileNotEated = true;
                    }
                }

                // Unlike SetTask(Task), Save and EatCertain point at an NPC that already exists in
                // the mission objects instead of cloning one.
                if(current_task.action_req == TaskAction.Save || current_task.action_req == TaskAction.EatCertain)
                {
                    Transform npc = MainConroller.Instance.task_controller.SOAL.FindInMissiongOjectsNPCWithKey(kvPair.task_key);

                    if (npc)
                    {

                        Current_task.point = npc.transform;
                        Current_task.radius = 5;
                    }
                }

                if (current_task.action_req == TaskAction.Reach)
                {
                    if(ID == 2) {
                        Current_task.radius = 50; 
                    }
                    else {
                        Current_task.radius = kvPair.value * SOAL.GetRadius();
                    }
                }

                if (current_task.action_req == TaskAction.Bring)
                    current_task.radius = 20;
            }

            // Repeats the ID 2 radius so that it applies even when the task has no pair.
            if (current_task.action_req == TaskAction.Reach)
            {
                if(ID == 2)
                    Current_task.radius = 50;
            }

            if (current_task.ZoneReq)
            {
                GetComponent<SphereCollider>().radius = current_task.radius;                          
                transform.position = current_task.point.position;

                StopCoroutine("cr_FollowDestination");
                StartCoroutine("cr_FollowDestination");
                arrow.gameObject.SetActive(true);
            }

            // Runs even when the point is null. SetParent(null) then moves the marker to the scene
            // root.
            targetMark.transform.SetParent(current_task.point);
            targetMark.transform.localPosition = new Vector3(0, 80, 0);
        }

        public Task Current_task
        {
            get { return current_task; }
        }

        /// <summary>
        /// Every second, moves this object and its sphere to the point, so the zone follows a
        /// target that moves. The arrow shows only while the player is outside the zone. A null
        /// point is skipped.
        /// </summary>
        IEnumerator cr_FollowDestination()
        {
            WaitForSeconds wfs = new WaitForSeconds(1);

            while (true)
            {
                yield return wfs;

                if (current_task.point == null)
                    continue;

                transform.position = current_task.point.transform.position;
                arrow.gameObject.SetActive(current_task.ZoneReq && !correct_zone);
            }
        }

        void Update()
        {
            if (!current_task.ZoneReq)
                return;

            // The 90-degree tilt on x is added after LookAt on every frame, so it never builds up.
            arrow.LookAt(transform);
            tmpVect3 = arrow.eulerAngles;
            tmpVect3.x += 90;

            arrow.eulerAngles = tmpVect3;
        }

        [ContextMenu("TelepotFromMissionTarget")]
        public void TelepotFromMissionTarget()
        {
            if (Current_task.point == null)
                return;

            Vector3 vect3 = Vector3.zero;
            // Places the player 2 × radius + capsule height along world z from the point. For
            // example, radius 5 and height 2 give 12, which is outside the sphere.
            vect3.z = Current_task.radius * 2 + PlayerController.Instance.GetComponent<CapsuleCollider>().height;

            PlayerController.Instance.transform.position = Current_task.point.position + vect3;

            PlayerController.Instance.transform.LookAt(Current_task.point);

            if (current_task.action_req == TaskAction.Bring)
            {
                SOAL.TeleportFollowNPC();
            }
        }

        /// <summary>
        /// Reach tasks complete on entry. Other tasks only note that the player is inside the zone.
        /// </summary>
        private void OnTriggerEnter(Collider trigger)
        {
            if (trigger.tag == "Player")
            {
                correct_zone = true;

                if (current_task.action_req == TaskAction.Reach)
                {
                    if (OnComplete != null)
                        OnComplete();
                }
            }

        }

        /// <summary>
        /// Handles a player who is already inside the zone, for whom OnTriggerEnter does not fire
        /// again.
        /// </summary>
        public void CheckForReach()
        {
			if (correct_zone && current_task.action_req == TaskAction.Reach)
			{
				if (OnComplete != null)
					OnComplete ();
			}
        }
			
        private void OnTriggerExit(Collider trigger)
        {
            if (trigger.tag == "Player")
            {
                correct_zone = false;

            }
        }

        void Progress()
        {
            int remaining_req = current_task.TotalReq;

            // Example: a total of 5 with 3 remaining shows 2 of 5. At 0 remaining, OnComplete is
            // raised.
            task_box.SetProgress(total_req - remaining_req, total_req);

            if (remaining_req == 0 && OnComplete != null)
                OnComplete();
        }

        [ContextMenu("SetReward")]
        public void SetReward()
        {
            int count = 0;

            foreach(Task task in tasks)
            {
                if (count == 0)
                    task.reward = 0;
                else
                    if (count <= 5)
                        task.reward = 100 + tasks[count - 1].reward;
                    else
                        task.reward = 50 + tasks[count - 1].reward;

                
                count++;
            }
        }

        public TextAsset Mission;

        [ContextMenu("ParseMissions")]
        public void ParseMissions()
        {
            if (Mission == null)
                return;

            string dirtyText = Mission.text;

            string[] delitedString = dirtyText.Split('\n');

            tasks = new List<Task>();

            tasks.Add(new Task("[0] Survive!", TaskAction.Kill, null, null));
 
            int x = 1;

            foreach(string str in delitedString)
            {
                if (string.IsNullOrWhiteSpace(str))
                    continue;

                string[] delitedTargetLine = str.Split(',');

                // Example: the fields "Kill", " 3wolf" and " p7" become "[1] Kill  3wolf  p7".
                string descriptiton = string.Format("[{0}] {1} {2} {3}",
                   x, delitedTargetLine[0], delitedTargetLine[1], delitedTargetLine[2]);

                string req = delitedTargetLine[0];

                Debug.Log(req);

                // The first field must exactly name a TaskAction. Enum.Parse throws otherwise.
                TaskAction type_req = (TaskAction)Enum.Parse(typeof(TaskAction), req);
                string match_str = Regex.Match(delitedTargetLine[2], @"[0-9]+").Value;
                // The first run of digits in the third field selects the point through the MP
                // indexer.
                Transform point = MP[match_str];

                // The second mission's point is the UnderWaterPoint.
                if (x == 2)
                    point = GameObject.Find("UnderWaterPoint").transform;

                // The first run of letters in the second field becomes the key, and its digits
                // give the count. For " 3wolf" this gives key "wolf" and count 3.
                match_str = Regex.Match(delitedTargetLine[1], @"[A-Z,a-z]+").Value;

                if (match_str != string.Empty)
                    match_str.Remove(0, 2);

                string match_str_int = Regex.Match(delitedTargetLine[1], @"[0-9]+").Value;

                int match_str_int_as_int = 0;

                int.TryParse(match_str_int, out match_str_int_as_int);

                Task.TaskKeyValuePair kvp = null;

                // A count of 0, or digits that cannot be parsed, produces no pair. The task then
                // has an empty list and a TotalReq of 0.
                if (match_str_int_as_int != 0)
                {
                    kvp = new Task.TaskKeyValuePair(match_str, match_str_int_as_int);
                }

                Task task = new Task(descriptiton, type_req, point, kvp);
                tasks.Add(task);

                x++;
            }
        }

        [ContextMenu("ParseDescriptions")]
        public void ParseDescriptions()
        {
            if (Mission == null)
                return;

            string dirtyText = Mission.text;

            // Lines map to tasks by raw position, blank lines included. Line i overwrites the
            // description of tasks[i].
            List<string> delitedDrityText = dirtyText.Split('\n').ToList<string>();
            int index = -1;

            foreach (string line in delitedDrityText)
            {
                index++;

                tasks[index].description = line;
            }
        }



        [ContextMenu("SetCenterInReachMissions")]
        public void SetCenterInReachMissions()
        {
            // The index i is passed to SOAL, so task order must match the order SOAL uses for
            // Reach centres.
            for (int i = 0; i < tasks.Count; i++)
            {
                Task task = tasks[i];

                if(task.action_req == TaskAction.Reach)
                {
                    task.point = SOAL.GetCenterInReachMission(i);
                }
            }
        }

        [ContextMenu("SetPointTarget")]
        public void SetPointTarget()
        {
            // Bring tasks take their target from SOAL by the same task index.
            for (int i = 0; i < tasks.Count; i++)
            {
                Task task = tasks[i];

                if (task.action_req == TaskAction.Bring)
                {
                    task.point = SOAL.GetPointTarget(i);
                }
            }
        }
}
