using UnityEngine;

/// <summary>
/// Pushes per-layer cull distances to this object's camera every frame, so edits to the array take
/// effect live.
/// </summary>
public class CullDistances : MonoBehaviour {

    public float[] distances;
	
	// Update is called once per frame
	void Update () {
        Camera cam = GetComponent<Camera>();

        cam.layerCullDistances = distances;
	}
}
