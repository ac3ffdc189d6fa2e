/*
 * Runs a cooldown for a button. StartCD disables the button and shows a fill image that drains
 * from 1 to 0 over the time set by Init, then enables the button again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CD_Button : MonoBehaviour
{
  
  public bool isReady;
  public Button button;
  public Image fill;

  private float time;

  public void Init(float cd)
  {
    isReady = true;
    time = cd;
  }

  public void StartCD()
  {
    isReady = false;
    button.interactable = false;
    fill.enabled = true;
    fill.fillAmount = 1;
    StartCoroutine("cr_Timer");
  }

  IEnumerator cr_Timer()
  {
    var t = time;
    while (t > 0)
    {
      yield return null;
      t -= Time.deltaTime;
      // With a cd of 4, the fill is 0.75 after one second.
      fill.fillAmount = t / time;
    }
    button.interactable = true;
    isReady = true;
    fill.enabled = false;
  }
}
