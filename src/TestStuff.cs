/*
 * Keeps this object active only in development builds.
 */
using UnityEngine;

public class TestStuff : MonoBehaviour {

    void Awake()
    {
        gameObject.SetActive(Debug.isDebugBuild);
    }
}
