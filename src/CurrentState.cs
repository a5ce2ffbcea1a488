/*
 * Holds the player's state as a free-form string that other scripts write and read.
 */
using UnityEngine;

public class CurrentState : MonoBehaviour {
    public string playerState;
    public void SetState(string newState)
    {
        playerState = newState;
    }
    
    public string GetState()
    {
        return playerState;
    }
}
