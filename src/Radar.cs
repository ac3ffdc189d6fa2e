/*
 * Draws a minimap that turns with the player's yaw. Each frame it hides every blip from index 2
 * on, then places one blip for each spawned creature, each quest creature and each added transform
 * at its x-z offset from the player. Blips within about 70 units are coloured: red for aggressive
 * creatures that deal damage, yellow for passive ones that deal damage, and green for harmless
 * creatures and added transforms. Blips farther away stay transparent. The first two child images
 * are never used as blips.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class Radar : MonoBehaviour
{
    public GameObject pull;
    List<Transform> pullAnimals;
    List<NPCBehaviour> npces;
    List<NPCBehaviour> questNPCes;
    List<Transform> AddedNpc;
    public UnityEngine.UI.Image[] radarObjects;
    public GameObject questBots;
    Transform playerTransform;
    const float MAXR = 60f;
	Color calpha;
    
    float x;
    float y;
    float heading;
    
    UnityEngine.UI.Image[] botColor;
    
    void Start()
    {
		// White with zero alpha, used to hide blips.
		calpha = new Color(1,1,1,0);
        playerTransform = GameObject.Find("Player").transform;

        pullAnimals = new List<Transform>();
        radarObjects = GetComponentsInChildren<UnityEngine.UI.Image>();
        // A snapshot of every creature present at Start; destroyed entries are removed each frame.
        questNPCes = FindObjectsOfType<NPCBehaviour>().ToList();
        botColor = new UnityEngine.UI.Image[radarObjects.Length];
        // Images 0 and 1 are left out of the blip colour table.
        for (int i = 2; i < radarObjects.Length; i++)
        {
            botColor[i] = radarObjects[i];
        }

    }


	void Update()
	{
	    heading = playerTransform.transform.rotation.eulerAngles.y;
		transform.rotation = Quaternion.Euler(0, 0, heading);
        for (int i = 2; i < botColor.Length; i++)
        {
            botColor[i].color = calpha;
        }
        pullAnimals.Clear();
        npces = BotController.Instance.GetSpawnedObjects();
        foreach (NPCBehaviour npc in npces.ToList())
        {
            if (npc != null && npc.gameObject.activeSelf)
            {
                pullAnimals.Add(npc.gameObject.transform);
            }
            
        }
        if (questNPCes == null)
        {
            return;
        }

        // Iterates over a copy so that removing entries from the list is safe.
        foreach (NPCBehaviour quest in questNPCes.ToList())
        {
            if (quest == null)
            {
                questNPCes.Remove(quest);
            }
        }
        npces.AddRange(questNPCes);
        // Blips are filled from index 2 in order: spawned creatures, then quest creatures, then
        // added transforms.
        int h = 2;
        foreach (NPCBehaviour npc in npces.ToList())
        {
            // Creatures past the last blip image are not shown.
            if (h >= radarObjects.Length)
                break;
            if (npc == null)
                continue;
            Vector3 offset = npc.transform.position - playerTransform.transform.position;
            // 4950 is the squared radius, about 70.4 units.
            if (offset.sqrMagnitude < 4950f)
            {
                if (npc.damage > 0)
                {
                    if (npc.agressive)
                        botColor[h].color = Color.red;
                    else
                        botColor[h].color = Color.yellow;
                }
                else
                {
                   
                    botColor[h].color = Color.green;
                }
               
            }
            else
            {
                botColor[h].color = calpha;
            }
			heading = playerTransform.transform.rotation.eulerAngles.y;
            // World x maps to blip x and world z to blip y; a creature 10 units north and 5 units
            // east sits at (5, 10), and the radar's rotation accounts for heading.
            radarObjects[h] .transform.localPosition = new Vector3(offset.x, offset.z, 0);
            
            h += 1;
        }

        if (AddedNpc != null)
        {
            foreach (Transform npc in AddedNpc.ToList())
            {
                if (h >= radarObjects.Length)
                    break;
                Vector3 offset = npc.position - playerTransform.transform.position;
                if (offset.sqrMagnitude < 4950f)
                {
                    botColor[h].color = Color.green;
                }
                else
                {
                   
                    botColor[h].color = calpha;
                }
                heading = playerTransform.transform.rotation.eulerAngles.y;
                radarObjects[h].transform.localPosition = new Vector3(offset.x, offset.z, 0);
                h += 1;
            }
        }
    }

    /// <summary>
    /// Duplicates are not checked, so a transform added twice takes two blips.
    /// </summary>
    public void AddToRadar(Transform tObj)
    {
        if (AddedNpc == null)
        {
            AddedNpc = new List<Transform>();
        }
        AddedNpc.Add(tObj);
    }
}
