/*
 * Something the player can interact with: it offers a prompt, and the Interactor that looks at it
 * calls Interact, which hands over to the subclass's OnInteract.
 */
using UnityEngine;

public abstract class Interaction : MonoBehaviour
{
    public abstract string Prompt { get; }

    public void Interact(Interactor interactor)
    {
        OnInteract(interactor);
    }

    protected abstract void OnInteract(Interactor interactor);
}
