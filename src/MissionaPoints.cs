/*
 * Indexes this object's children by the first run of digits in their names, so mission points can
 * be looked up by number. The context menu can move an object onto a chosen point. The map is
 * built on first use by the indexer or SetToPoint, or by the Init command, which also logs it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

// скрипт помощи создания чекпоинтов для миссий (спавн точек, точек выполнения)
public class MissionaPoints : MonoBehaviour
{
  public static MissionaPoints instance
  {
    get
    {
      if (!_instance) { _instance = FindObjectOfType<MissionaPoints>(); }
      return _instance;
    }
  }
  public static MissionaPoints _instance = null;

  public Dictionary<string, Transform> Points;
  public List<Transform> points;
  public GameObject GO;
  public string Point = "1";

  [ContextMenu("Init")]
  void Init()
  {
    Points = new Dictionary<string, Transform>();
    points = new List<Transform>();
    for (int i = 0; i < transform.childCount; i++)
    {
      var child = transform.GetChild(i);
      // A child named "Point12" gets key "12"; two children with the same number make Add throw.
      var key = Regex.Match(child.name, "[0-9]+").Value;
      Points.Add(key, child);
      points.Add(child);
    }
    PrintDict();
  }


  [ContextMenu("Set tO point ")]
  public void SetToPoint()
  {
    if (Points == null) Init();
    if (GO) GO.transform.position = this[Point].position;
  }

  void PrintDict()
  {
    string itemstr = string.Empty;

    foreach (KeyValuePair<string, Transform> item in Points)
    {
      itemstr += string.Format("[{0}] = {1} \n", item.Key, item.Value);
    }

    Debug.Log(itemstr);
  }
  public Transform this[string Key]
  {
    // Unknown keys return null rather than throwing.
    get { if (Points == null) Init(); if (Points.ContainsKey(Key)) { return Points[Key]; } return null; }

  }
}
