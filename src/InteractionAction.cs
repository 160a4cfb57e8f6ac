/*
 * Passes interaction and range enter or exit on to UnityEvents set in the inspector, so scene
 * objects can react without code.
 */
using UnityEngine;
using UnityEngine.Events;

public class InteractionAction : AppBase, IInteractable, IPlayerInteraction
{
    [SerializeField]
    UnityEvent OnInteraction;
    [SerializeField]
    UnityEvent OnInInteractionRange;
    [SerializeField]
    UnityEvent OnOutInteractionRange;

    public void OnInteract()
    {
        OnInteraction.Invoke();
    }

	public void OnInteractRange(bool _interacting)
	{
        // True fires the in-range event and false fires the out-of-range event. Both use the same
        // callback from the interaction hub.
        if (_interacting)
        {
            OnInInteractionRange.Invoke();
        }
        else
        {
            OnOutInteractionRange.Invoke();
        }
	}
}
