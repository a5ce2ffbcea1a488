/*
 * Counts remaining chances. When a change pushes the count below zero, it starts ScreenFader's
 * game over and destroys the object named "Player".
 */
using UnityEngine;

public class GameOver : MonoBehaviour {
    public int chances;

    private GameObject player;
    private ScreenFader screenFader;
	// Use this for initialization
	void Start () {
        player = GameObject.Find("Player");
        screenFader = GameObject.Find("UI").GetComponent<ScreenFader>();
	}

    public void UpdateChances(int i)
    {
        chances += i;
        // Zero still counts as a chance: starting at 2, the third -1 call triggers game over.
        if (chances < 0)
        {
            screenFader.GameOver();
            Destroy(player);
        }
    }
}
