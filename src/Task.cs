/*
 * A Task is one objective. It has an action kind and a list of key/count pairs that are counted
 * down as the player meets them. It can also have a point with a radius that forms a zone.
 * TotalReq sums the counts that remain, and ZoneReq is true only when a point is set and the
 * radius is above zero.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
public enum TaskAction {Eat, Kill, Reach, Bring, Save, EatCertain, WatchBattle};

[System.Serializable]
public class Task
{
    public string description;
    public TaskAction action_req;
    public List<TaskKeyValuePair> task_keys_values;
    public Transform point;
    public float radius;
    public int reward;
    public bool isQuest;
    

    [System.Serializable]
    public class TaskKeyValuePair
    {
        public string task_key;
        public int value;

        public TaskKeyValuePair()
        {
            task_key = string.Empty;
            value = 0;
        }

        public TaskKeyValuePair(TaskKeyValuePair other)
        {
            task_key = other.task_key;
            value = other.value;
        }

        public TaskKeyValuePair(string Tkey, int Tvalue)
        {
            task_key = Tkey;
            value = Tvalue;
        }
    }

    public Task()
    {
        task_keys_values = new List<TaskKeyValuePair>();
        action_req = TaskAction.Eat;
        radius = 0;
        point = null;
        description = string.Empty;
        reward = 0;
    }

    /// <summary>
    /// Radius and reward are left at 0 here, so ZoneReq stays false until a caller sets a radius. A
    /// null TaskKVP leaves the list empty.
    /// </summary>
    public Task(string newDescription, TaskAction newAction_req, Transform newPoint, TaskKeyValuePair TaskKVP)
    {
        description = newDescription;
        action_req = newAction_req;
        point = newPoint;

        // The field has no initializer, so the list is always created here.
        if(task_keys_values == null)
            task_keys_values = new List<TaskKeyValuePair>();

        if (TaskKVP != null)
        {
            task_keys_values.Add(TaskKVP);
        }
    }

    public bool ZoneReq
    {
        get { return !(point == null) && radius > 0; }
    }

    public Task Copy()
    {
        // Shallow copy: the list is new but it holds the same pair objects.
        List<TaskKeyValuePair> newList = new List<TaskKeyValuePair>(task_keys_values);
                                                                
        return new Task() { task_keys_values = newList, action_req = action_req, radius = radius, point = point,description = description, reward = reward, isQuest = isQuest};
    }
    /// <summary>
    /// Sums the remaining counts. For example, pairs wolf:3 and deer:2 give 5, and after two wolves
    /// are counted it gives 3.
    /// </summary>
    public int TotalReq
    {
        get 
        {
			return (task_keys_values == null) ? 0 : task_keys_values.Sum(x => x.value);
        }
    }
}
