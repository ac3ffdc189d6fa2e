/*
 * A sprite bar whose fill is scaled horizontally from its starting width, with its own fade-in and
 * fade-out coroutines. Init must run before value is used, because it records the fill transform
 * and its base x scale.
 */
using UnityEngine;
using System.Collections;

public class HealthIndicator : SimpleIndicator{


    public SpriteRenderer sr_fill;

    private Transform fill_trans;

    private float base_x_scale;
    private float x_scale;

    private Vector3 tmp_vect = Vector3.one;

    public override void Init()
    {
        // Repeat calls return early, so the base scale is captured once.
        if (inited)
            return;

        if (!gameObject.activeInHierarchy)
            gameObject.SetActive(true);

        fill_trans = sr_fill.transform;
        base_x_scale = fill_trans.localScale.x;
        x_scale = base_x_scale;
        inited = true;
    }

    public float value { 
        get {
            return x_scale / base_x_scale;
        }
        set {
            // A fill first scaled 2 in x and set to 0.5 gets x 1; y and z come from tmp_vect and
            // are 1, not the sprite's own scale.
            x_scale = base_x_scale * value;
            tmp_vect.x = x_scale;
            
            fill_trans.localScale = tmp_vect;
        }
    }

 

    protected override IEnumerator cr_Show() {
        Color col = Color.white;
        float time = 0;
        while (time < anim_time) {
            yield return null;
            time += Time.deltaTime;

            // Alpha follows elapsed time over anim_time; the last frame can push it slightly past
            // 1.
            col.a = time / anim_time;
            sr_back.color = col;
            sr_fill.color = col;
        }
    }
    protected override IEnumerator cr_Hide()
    {
        Color col = Color.white;
        float time = anim_time;
        while (time > 0)
        {
            yield return null;
            time -= Time.deltaTime;

            col.a = time / anim_time;
            sr_back.color = col;
            sr_fill.color = col;
        }
    }


   
}
