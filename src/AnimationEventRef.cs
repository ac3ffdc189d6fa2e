/*
 * Lets animation events call code through fixed method names. Init stores delegates in order, and
 * Method1 to Method6 each invoke the delegate at their own position if that many were given.
 * _methods records the delegates' method names so they can be seen in the inspector.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class AnimationEventRef : MonoBehaviour
{
  [Header("Names of referred methods")]
  public string[] _methods;

  List<Action> MethodsToCall;

  public void Init(params Action[] methods)
  {
    MethodsToCall = new List<Action>();
    MethodsToCall.AddRange(methods);
    _methods = new string[methods.Length];
    for (int i = 0; i < methods.Length; i++)
    {
      _methods[i] = methods[i].Method.Name;
    }
  }

  /// <summary>
  /// Init has to run before any event fires, because it creates MethodsToCall.
  /// </summary>
  public void Method1()
  {
    if (MethodsToCall.Count >= 1)
    {
      Debug.Log("Start metod " + MethodsToCall.Count);

      MethodsToCall[0]();
    }
  }

  public void Method2()
  {
    if (MethodsToCall.Count >= 2)
    {
      Debug.Log("1Start metod " + MethodsToCall.Count);
      MethodsToCall[1]();
    }
  }

  public void Method3()
  {
    if (MethodsToCall.Count >= 3)
    {
      MethodsToCall[2]();
    }
  }

  public void Method4()
  {
    if (MethodsToCall.Count >= 4)
    {
      MethodsToCall[3]();
    }
  }

  public void Method5()
  {
    if (MethodsToCall.Count >= 5)
    {
      MethodsToCall[4]();
    }
  }
  public void Method6()
  {
    if (MethodsToCall.Count >= 6)
    {
      MethodsToCall[5]();
    }
  }
}
