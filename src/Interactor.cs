/*
 * Sits on the player. Each frame, while it may interact, it casts a ray ahead on the default layers
 * (layer 2 is skipped), shows the prompt of the Interaction it finds, and on the "Interact" button
 * interacts with it. Otherwise the prompt is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class Interactor : MonoBehaviour
{
    public bool canInteract = true;
    public float range = 3f;
    public Text promptText;

    private void Update()
    {
        Interaction interaction = null;
        RaycastHit hit;
        if (canInteract && Physics.Raycast(transform.position, transform.forward, out hit, range))
        {
            interaction = hit.collider.GetComponent<Interaction>();
        }
        promptText.text = interaction != null ? interaction.Prompt : string.Empty;
        if (interaction != null && Input.GetButtonDown("Interact"))
        {
            interaction.Interact(this);
        }
    }
}
