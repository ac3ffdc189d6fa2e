/*
 * Spawns and recycles creatures and food around the player from object pool keys. Every respawn_cd
 * seconds a coroutine returns distant objects to the pool, except those flagged to stay, and
 * spawns one more while under max_objects. A pooled object gets an NPCNode the first time it is
 * popped, and event hookups happen only then, so reuse never subscribes twice. Spawn points are
 * drawn from a ring around the player and projected onto an allowed layer by downward raycasts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BotController : MonoBehaviour
{
  public static BotController Instance;
  public string Key = string.Empty;
  public float max_spawn_radius;
  public float min_spawn_radius;
  /// <summary>
  /// Squared, because it is compared with sqrMagnitude.
  /// </summary>
  public float destroy_radius_sqr;
  public int max_objects;
  public float respawn_cd;
  public LayerMask layer_mask;
  public GameObject obj_with_allowed_layer;
  /// <summary>
  /// Pool keys picked at random when a spawn has no explicit key.
  /// </summary>
  public string[] keys;

  private MonoPull pull;
  /// <summary>
  /// objects_spawned holds nodes currently out of the pool. all_inited_npc holds every node ever
  /// made and is only added to, so a reused object finds its node again.
  /// </summary>
  private List<NPCNode> objects_spawned;
  private List<NPCNode> all_inited_npc;
  private Transform player;
  private const float _aux_height = 400;

  /// <summary>
  /// npc is read once from the object and stays null for food that is not an NPCBehaviour.
  /// </summary>
  private class NPCNode
  {
    public GameObject obj;
    public string pull_key;
    public bool inited;
    private NPCBehaviour npc;

    public NPCNode(GameObject obj, string pull_key)
    {
      this.obj = obj;
      this.pull_key = pull_key;
      this.npc = obj.GetComponent<NPCBehaviour>();
    }

    public Vector3 position => obj.transform.position;
    public NPCBehaviour NPC => npc;
  }

  public List<NPCBehaviour> GetSpawnedObjects()
  {
    return objects_spawned.Select(i => i.NPC).ToList();
  }

  /// <summary>
  /// Must run before any spawn, since it creates the lists and stores the pool and player.
  /// </summary>
  public void Init()
  {
    Instance = this;
    objects_spawned = new List<NPCNode>();
    all_inited_npc = new List<NPCNode>();
    pull = MonoPull.Instance;
    player = MainConroller.Instance.player.transform;
    StartCoroutine("cr_SpawnCD");
  }

  IEnumerator cr_SpawnCD()
  {
    var wfs = new WaitForSeconds(respawn_cd);

    while (true)
    {
      yield return wfs;
      // ReturnInPull removes from objects_spawned during this loop, so the element that slides
      // into index i is checked on the next tick.
      for (int i = 0; i < objects_spawned.Count; i++)
      {
        if ((objects_spawned[i].position - player.position).sqrMagnitude > destroy_radius_sqr && (objects_spawned[i].NPC == null || !objects_spawned[i].NPC.DotReturnPullWhileNotEated))
        {
          ReturnInPull(objects_spawned[i]);
        }
      }

      // At most one object is added per tick, so refilling to max_objects takes that many ticks.
      if (objects_spawned.Count < max_objects)
      {
        Spawn();
      }
    }
  }

  private void ReturnInPull(NPCNode node)
  {
    pull.Return(node.obj, node.pull_key);
    objects_spawned.Remove(node);
    if (node.NPC != null)
      node.NPC.DotReturnPullWhileNotEated = false;
  }

  void Update()
  {
    if (Input.GetKeyDown(KeyCode.C))
    {
      SpawnConMenu();
    }
  }

  [ContextMenu("Spawn")]
  public void SpawnConMenu()
  {
    // An empty Key makes each call pick a random pool key.
    Spawn(Key);      
    Spawn(Key);      
    Spawn(Key);      
  }

  private List<NPCBehaviour> GetNPCWithNeededKey(string key)
  {
    List<NPCBehaviour> list = new List<NPCBehaviour>();
    foreach (NPCNode item in all_inited_npc)
    {
      if (item.pull_key == key && !item.NPC.Dead)
      {
        list.Add(item.NPC);
      }
    }
    return list;
  }

  public NPCBehaviour FindWithKey(string key, bool DoNotDestroy = false)
  {
    // Takes the first live NPC with this key whose distance equals the smallest distance among the
    // flagged ones; if there is none, it spawns one.
    NPCBehaviour npc = GetNPCWithNeededKey(key).Find(NPC=>isMinDistanceWithPlayer(NPC, key));
    if(npc == null){
      npc =Spawn(key, DoNotDestroy);
    }
    return npc;

  }

  private bool isMinDistanceWithPlayer(NPCBehaviour npc, string key)
  {
    List<float> list = new List<float>();
    List<NPCBehaviour> MatchingList = GetNPCWithNeededKey(key);
    foreach (NPCBehaviour _npc in MatchingList)
    {
      if (_npc.DotReturnPullWhileNotEated)
      {
        list.Add(Vector3.Distance(_npc.transform.position, player.position));
      }
    }
    
    float minDist = Mathf.Min(list.ToArray());
    return minDist == Vector3.Distance(npc.transform.position, player.position);
  }

  public NPCBehaviour Spawn(string key, bool DoNotdestroy = false)
  {
    Vector3 pos = GetRndSpawnPosition(out bool error);
    if (error)
      return null;
    // An empty key picks one at random from keys.
    string pull_id = key == string.Empty ? GetRndObject() : key;
    GameObject obj = pull.Pop(pull_id);
    obj.transform.position = pos;
    NPCBehaviour npc = obj.GetComponent<NPCBehaviour>();
    // Nodes are matched by object, so a pooled object popped again keeps its first node and
    // subscriptions.
    NPCNode node = all_inited_npc.Find(x => x.obj == obj);

    if (node == null)
    {
      node = new NPCNode(obj, pull_id);
      all_inited_npc.Add(node);
      npc.OnDestroy += OnNPCDestroy;
      npc.OnDeath += OnNPCDie;
      npc.OnEat += OnNPCEaten;
      node.inited = true;
      OnInit?.Invoke(npc);

    }

    objects_spawned.Add(node);
    npc.Init();
    // When true, the distance sweep leaves this NPC in the world; ReturnInPull clears the flag
    // again.
    npc.DotReturnPullWhileNotEated = DoNotdestroy;
    OnSpawn?.Invoke(npc);
    return npc;
  }

  private void Spawn()
  {
    Vector3 pos = GetRndSpawnPosition(out bool error);
    if (error)
      return;
    string pull_id = GetRndObject();
    GameObject obj = pull.Pop(pull_id);
    obj.transform.position = pos;
    Food food = obj.GetComponent<Food>();
    NPCBehaviour npc = null;
    // Food that is also an NPCBehaviour gets destroy and death hooks and an Init call; plain food
    // only reports being eaten.
    if (food is NPCBehaviour)
      npc = (NPCBehaviour)food;
    NPCNode node = all_inited_npc.Find(x => x.obj == obj);

    if (node == null)
    {
      node = new NPCNode(obj, pull_id);
      all_inited_npc.Add(node);
      if (food is NPCBehaviour)
      {
        npc.OnDestroy += OnNPCDestroy;
        npc.OnDeath += OnNPCDie;
      }
      food.OnEat += OnNPCEaten;
      node.inited = true;
      OnInit?.Invoke(food);
    }

    objects_spawned.Add(node);

    if (npc != null)
    {
      npc.Init();
    }
    OnSpawn?.Invoke(food);
  }

  public void OnNPCEaten(Food sender)
  {
    // Only objects still out of the pool are handled, so a second eat report for the same object
    // does nothing.
    var  node = objects_spawned.Find(x => x.obj == sender.gameObject);

    if (node == null)
      return;

    ReturnInPull(node);

    OnEated?.Invoke(sender);
  }

  public event System.Action<Food> OnSpawn;
  public event System.Action<Food> OnEated;

  private void OnNPCDestroy(NPCBehaviour sender)
  {
    var node = objects_spawned.Find(x => x.NPC == sender);
    if (node == null)
      return;
    ReturnInPull(node);
  }

  public event System.Action<NPCBehaviour> OnDeath;
  public event System.Action<Food> OnInit;
  public void OnNPCDie(NPCBehaviour sender)
  {
    OnDeath?.Invoke(sender);
  }

  private void Clear()
  {
    for (int i = 0; i < objects_spawned.Count; i++)
    {
      pull.Return(objects_spawned[i].obj, objects_spawned[i].pull_key);
    }
    objects_spawned.Clear();
  }

  /// <summary>
  /// Every ring sample spends one from a budget of 100, including resamples after a failed raycast
  /// check. Running out returns Vector3.zero with error set.
  /// </summary>
  private Vector3 GetRndSpawnPosition(out bool error)
  {
    error = false;
    Vector2 v2 = new Vector2();
    bool cond1 = false;
    bool cond2 = false;
    RaycastHit up_hit = new RaycastHit();
    RaycastHit down_hit = new RaycastHit();
    int i = 100;
    while (!cond2)
    {
      while (!cond1)
      {
        v2 = Random.insideUnitCircle * max_spawn_radius;
        // Keeps points between the two radii: with 50 and 200, a sample at distance 30 is rejected
        // and drawn again.
        cond1 = v2.x * v2.x + v2.y * v2.y > min_spawn_radius * min_spawn_radius;
        i--;
        if (i <= 0)
        {
          error = true;
          print("Err");
          return Vector3.zero;
        }
      }
      // Rays start _aux_height above the player at the sampled spot and reach 800 down.
      Vector3 pos = new Vector3(v2.x, _aux_height, v2.y) + player.position;

      Ray up_ray = new Ray(pos, -Vector3.up);
      Physics.Raycast( up_ray,out up_hit, 800, layer_mask);
      Ray dw_ray = new Ray(up_hit.point, -Vector3.up);
      Physics.Raycast(dw_ray, out down_hit);
      // Accepted only if the first hit on layer_mask is on the allowed layer and something lies
      // more than 10 units below that hit.
      cond2 = up_hit.collider != null && up_hit.collider.gameObject.layer == obj_with_allowed_layer.layer && down_hit.distance > 10;

      cond1 = false;
    }
    // Height is random between the lower hit and the surface, so the object starts somewhere
    // inside that gap.
    Vector3 ret_pos = new Vector3(up_hit.point.x, Random.Range(down_hit.point.y, up_hit.point.y), up_hit.point.z);
    return ret_pos;
  }

  private string GetRndObject()
  {
    return keys[Random.Range(0, keys.Length)];
  }

}
