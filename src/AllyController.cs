/*
 * Restores and saves the tamed herd. Init reads tamed indices from the TamedAllies PlayerPrefs
 * string and adds those allies to the herd. It then makes one baby per stored child count and
 * hooks each ally's tame event to save the list again. Finally it places a marker above each ally
 * and lines allies and children up behind the player. The saved format is a comma-separated list
 * of indices into allies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class AllyController : MonoBehaviour
{
  public List<Ally> allies;
  public GameObject allyMark;

  private readonly char[] separator = new char[] {','};

  public void Init()
  {
    var all_ally_count = 0;
    var ally_ids = GetTamedAlliesID();
    var player = MainConroller.Instance.player;
    var player_trans = player.transform;

    if(ally_ids != null) {
      for (int i = 0, len = ally_ids.Length; i < len; i++)
      {
        // Stored ids index the allies list, so the list order has to stay the same between
        // sessions.
        allies[ally_ids[i]].AddToHerd();
      }
    }

    var children = new List<Ally>();
    var children_count = StaticData.ally_info.ChildCount;
    for (int i = 0; i < children_count; i++) {
      // The i-th baby is made from allies[i], so babies come from the first allies in list order.
      children.Add(player.MakeBaby(allies[i]));
    }

    foreach (var item in allies)
    {
      item.OnTame += (Ally obj) => SaveTamedAlliedID();

      var mark = Instantiate(allyMark, item.transform.position + Vector3.up * 100, allyMark.transform.rotation, item.transform);
      mark.SetActive(true);
      if (item.ally)
        item.transform.position = player_trans.position + (player_trans.forward * -25) + (player_trans.right * (++all_ally_count - 3) * 15);
    }

    var children_id = 0;
    foreach (var ally in children) {
      // Children form a row 50 behind the player, with the first straight behind and each next one
      // 10 further right.
      ally.transform.position = player_trans.position + player_trans.forward * -50 + player_trans.right * (++children_id - 1) * 10;
    }
  }
  private int[] GetTamedAlliesID()
  {
    var ally_info = PlayerPrefs.GetString("TamedAllies", string.Empty);
    if (ally_info == string.Empty)
      return null;

    var id_strs = ally_info.Split(separator);
    var tamed_ids = id_strs.Select(int.Parse).ToArray();
    return tamed_ids;
  }

  private void SaveTamedAlliedID()
  {
    var id_str = new StringBuilder();

    for (int i = 0; i < allies.Count; i++)
    {
      if (!allies[i].ally)
        continue;
      id_str.Append(i.ToString());
      id_str.Append(separator);
    }
    // Drops the trailing comma; allies 0 and 2 tamed gives "0,2".
    id_str.Remove(id_str.Length - 1, 1);
    PlayerPrefs.SetString("TamedAllies", id_str.ToString());
  }

  [ContextMenu("ClearAllyData")]
  public void ClearAllyData()
  {
    PlayerPrefs.SetString("TamedAllies", string.Empty);
    PlayerPrefs.SetInt("ChildCount", 0);
    PlayerPrefs.SetInt("AllyCount", 0);
  }

  [ContextMenu("MaxAllies")]
  public void MaxAllies()
  {
    PlayerPrefs.SetString("TamedAllies", "0,1,2,3,4");
    PlayerPrefs.SetInt("ChildCount", 3);
    PlayerPrefs.SetInt("AllyCount", 5);
  }
}
