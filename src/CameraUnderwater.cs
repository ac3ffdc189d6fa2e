/*
 * Switches the scene between underwater and above-water presentation when the player crosses the
 * water line. Update compares the state with the last frame's and calls SetUnderwaterEffect only
 * on a change. That call toggles fog, the camera animation, music, tagged objects, extra effect
 * components and terrain foliage together. Tagged objects are gathered once in Start, so objects
 * created later are not switched.
 */
using UnityEngine;

public class CameraUnderwater : MonoBehaviour
{
  public Transform water_trans;
  public Transform camera_target;
  public Animator anim;
  public MonoBehaviour[] shaders;
  public Terrain terrain;
  public Vector3 anim_camera_target_position;

  /// <summary>
  /// AudioSource проигрывающий подводную и надводную музыку
  /// </summary>
  public AudioSource music;
  /// <summary>
  /// AudioClip подводной музыки игрока
  /// </summary>
  public AudioClip underwater_music;
  /// <summary>
  /// AudioClip надводной музыки игрока
  /// </summary>
  public AudioClip abovewater_music;


  private bool underwater_prev_frame;
  private GameObject[] above_water_objects;
  private GameObject[] under_water_objects;

  void Start()
  {
    above_water_objects = GameObject.FindGameObjectsWithTag("AboveWater");
    under_water_objects = GameObject.FindGameObjectsWithTag("UnderWater");
  }

  public bool IsUnderwater
  {
    get
    {
      // The threshold is the water level raised by the y of anim_camera_target_position.
      return PlayerController.Instance.position.y < PlayerController.Instance.water_level + anim_camera_target_position.y;
    }
  }

  void Update()
  {
    // underwater_prev_frame starts false, so the effect runs on the first frame only if the player
    // starts underwater.
    bool cur_underwater = IsUnderwater;

    if (cur_underwater != underwater_prev_frame) SetUnderwaterEffect(cur_underwater);

    underwater_prev_frame = cur_underwater;
  }

  void SetUnderwaterEffect(bool value)
  {
    RenderSettings.fog = value;
    anim.Play(value ? "ToUnderWater" : "ToAboveWater");
    // Mirrors the water vertically while underwater.
    water_trans.localScale = new Vector3(water_trans.localScale.x, value ? -1 : 1, water_trans.localScale.z);
    music.Stop();
    music.clip = value ? underwater_music : abovewater_music;
    music.volume = value ? 0.8f : 0.05f;
    music.Play();

    foreach (var i in under_water_objects)
    {
      i.SetActive(value);
    }
    foreach (var i in above_water_objects)
    {
      i.SetActive(!value);
    }
    foreach (var shader in shaders)
    {
      shader.enabled = value;
    }
    terrain.drawTreesAndFoliage = !value;
  }





}
