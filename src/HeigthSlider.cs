/*
 * Maps a 0–1 UI slider to a −1 to 1 value centred at 0.5 and tracks whether the pointer is held
 * down. Releasing snaps it back to the centre.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HeigthSlider : MonoBehaviour , IPointerDownHandler, IPointerUpHandler 
{
    public float value {
        get {
           return (slider.value - 0.5f) * 2;
        }
        set {
            // A value of 1 sets the slider to 1 and −1 to 0; anything beyond ±1 is clamped.
            slider.value = Mathf.Clamp(value / 2 + 0.5f, 0, 1);
        }
    }

    public Slider slider;

    bool interracting;

    public bool Interracting
    {
        get
        {
            return interracting;
        }
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        interracting = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        interracting = false;
        value = 0;
    }
}
