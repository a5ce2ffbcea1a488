/*
 * Offers an interaction whose prompt is the inspector text; interacting turns enableObject on and
 * disableObject off. StartEnableDisable does the same for any two objects.
 */
using UnityEngine;

public class ObjectEnableInteraction : Interaction
{
    public string interactionMessage;
    public GameObject enableObject;
    public GameObject disableObject;

    public override string Prompt
    {
        get { return interactionMessage; }
    }

    protected override void OnInteract(Interactor interactor)
    {
        StartEnableDisable(enableObject, disableObject);
    }

    public void StartEnableDisable(GameObject enable, GameObject disable)
    {
        enable.SetActive(true);
        disable.SetActive(false);
    }
}
