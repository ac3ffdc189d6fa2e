/*
 * Floating text taken from the pool. Show places, colours and activates it, then cr_Flash keeps it
 * facing the camera, drifts it up and fades it during its last fade_time seconds before returning
 * it under the Popup key.
 */
using UnityEngine;
using System.Collections;

public class InGamePopup : MonoBehaviour {

    public TextMesh text;
    public float TTL;
    public float speed;
    public float fade_time = 1;

    Color color;
    float special_ttl;

    public void Show(Vector3 point, Color col, string val, float ttl= 0)
    {
        transform.position = point;
        text.color = col;
        text.text = val;
        color = col;
        // A ttl of 0 means use the default TTL.
        special_ttl = ttl == 0 ? TTL : ttl;

        gameObject.SetActive(true);
        StartCoroutine("cr_Flash");

        text.GetComponent<Renderer>().sortingOrder = 10;

    }

    IEnumerator cr_Flash()
    {
        float t = 0;
        Color col = color;

        while(t< special_ttl)
        {
            transform.LookAt(PlayerController.Instance.camera.transform);
            transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y + 180, 0);

            t += Time.deltaTime;
            transform.Translate(0, speed * Time.deltaTime, 0);

            // With ttl 3 and fade_time 1, alpha stays 1 until t reaches 2, then falls linearly to
            // 0 at t 3.
            col.a = t < special_ttl - fade_time ? 1 : (special_ttl - t) / fade_time;
            text.color = col;
            yield return null;
        }

        MonoPull.Instance.Return(gameObject, "Popup");
    }
}
