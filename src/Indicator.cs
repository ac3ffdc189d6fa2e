/*
 * A UI fill bar with a panic flag that drives the animator's LOW state.
 */
using UnityEngine;
using UnityEngine.UI;


public class Indicator : MonoBehaviour {

    public Image fill;
    public Animator anim;

    private float value;
    private bool panic;

    public float Value {
        get {
            return value;
        }
        set {
            fill.fillAmount = value;
            this.value = value;
        }
    }
    public bool Panic
    {
        get
        {
            return panic;
        }
        set
        {
            // Repeated sets return early, so the animator parameter is written only on a change.
            if (panic == value)
                return;

            anim.SetBool("LOW", value);

            panic = value;
        }
    }
}
