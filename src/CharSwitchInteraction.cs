/*
 * Offers an interaction whose prompt is the inspector text, and interacting with it does nothing.
 */
using UnityEngine;

public class CharSwitchInteraction : Interaction {
    public string interactionMessage;
    public override string Prompt
    {
        get { return interactionMessage; }
    }
    
    protected override void OnInteract(Interactor interactor )
    {
        
    }
}
