/*
 * Trigger-based hub for one interactable object. A Player-tagged collider entering registers this
 * with the player and tells every IInteractable on the object and its children that they are in
 * range. Leaving undoes both. OnInteract relays to those same components. DisableInteractability
 * sends out-of-range, unregisters, and then ignores interaction and trigger events. It relies on
 * cachedPlayer, which is set only after a player has touched the trigger.
 */
using UnityEngine;
using UnityEngine.Events;

public class InteractionBase : AppBase, IInteractable
{
    IInteractable[] interactableInterfaces;
    Player cachedPlayer;
    bool isInteractable = true;

    void Awake()
    {
        // Passing true includes inactive children. The array also contains this component, which
        // is why every relay skips this to avoid calling itself forever.
        interactableInterfaces = GetComponentsInChildren<IInteractable>(true);
    }

    public void DisableInteractability()
    {
        // Range-off is sent before the flag changes because OnInteractRange itself does not check
        // isInteractable.
        OnInteractRange(false);
        cachedPlayer.RemoveInteractableListener(this);
        isInteractable = false;
    }

    public void OnInteract()
    {
        if (!isInteractable)
        {
            return;
        }

        for (int i = 0; i < interactableInterfaces.Length; i++)
        {
            if (interactableInterfaces[i] != this)
            {
                interactableInterfaces[i].OnInteract();
            }
        }
    }

    public void OnInteractRange(bool _interacting)
    {
        for (int i = 0; i < interactableInterfaces.Length; i++)
        {
            if (interactableInterfaces[i] != this)
            {
                interactableInterfaces[i].OnInteractRange(_interacting);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!isInteractable)
        {
            return;
        }

        if (other.gameObject.CompareTag("Player"))
        {
            // The Player component is looked up once on first contact and reused for later enters
            // and exits.
            if (cachedPlayer == null)
            {
                cachedPlayer = other.GetComponent<Player>();
            }

            cachedPlayer.AddInteractableListener(this);
			OnInteractRange(true);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (!isInteractable)
        {
            return;
        }

        if (other.gameObject.CompareTag("Player"))
        {
            if (cachedPlayer == null)
            {
                cachedPlayer = other.GetComponent<Player>();
            }

            cachedPlayer.RemoveInteractableListener(this);
            OnInteractRange(false);
        }
    }
}
