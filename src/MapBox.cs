/*
 * While enabled, shows the map camera, turns fog off and forces the water's y scale positive.
 * Disabling restores the stored y scale, turns fog on and hides the camera.
 */
using UnityEngine;

public class MapBox : MonoBehaviour {

    public Transform water;
    public GameObject map_camera;

    float water_sign = 1;

    private void OnEnable()
    {
        // The original y scale, sign included, is kept so OnDisable can restore it.
        water_sign = water.localScale.y;

        water.localScale = new Vector3( water.localScale.x, Mathf.Abs(water.localScale.y), water.localScale.z);

        map_camera.SetActive(true);
        RenderSettings.fog = false;
    }

    void OnDisable()
    {
        water.localScale = new Vector3(water.localScale.x, water_sign, water.localScale.z);

        map_camera.SetActive(false);
        RenderSettings.fog = true;
    }

}
