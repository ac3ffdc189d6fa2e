/*
 * Relays trigger enters and exits of colliders carrying an IInterractable to handlers registered
 * through Init, and ignores other colliders. Each Init call adds another subscription, so two
 * calls make each handler run twice per event.
 */
using UnityEngine;

public class InterractableSercher : MonoBehaviour {

    public event System.Action<IInterractable> OnObjectEnter;

    public void Init(System.Action<IInterractable> OnEnter, System.Action<IInterractable> OnExit) {
        OnObjectEnter += OnEnter;
        OnObjectExit += OnExit;
    }

    void OnTriggerEnter(Collider trigger)
    {
        IInterractable interract_obj = trigger.GetComponent<IInterractable>();

        if (interract_obj != null )
        {
            if (OnObjectEnter != null)
                OnObjectEnter(interract_obj);
        }
    }

    void OnTriggerExit(Collider trigger)
    {
        IInterractable interract_obj = trigger.GetComponent<IInterractable>();

        if (interract_obj != null)
        {
            if (OnObjectExit != null)
                OnObjectExit(interract_obj);
        }
    }

    public event System.Action<IInterractable> OnObjectExit;
}
