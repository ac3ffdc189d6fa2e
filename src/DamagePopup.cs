/*
 * Activates itself and plays the Flash animation; AE_Hide deactivates it again.
 */
using UnityEngine;

public class DamagePopup : MonoBehaviour {


    public Animator anim;

    public void Show() {
        this.gameObject.SetActive(true);
        anim.Play("Flash");
    }

    public void AE_Hide() {
        this.gameObject.SetActive(false);
    }

}
