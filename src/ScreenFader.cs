/*
 * Sits on "UI" and fades a full-screen image to black and back, taking fadeSpeed seconds a fade.
 * EndGame and GameOver fade out, then show their screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ScreenFader : MonoBehaviour
{
    public Image fadeImage;
    public float fadeSpeed = 1f;
    public GameObject endGameScreen;
    public GameObject gameOverScreen;

    private int fadeDirection;

    private void Update()
    {
        Color color = fadeImage.color;
        color.a = Mathf.Clamp(color.a + fadeDirection * Time.deltaTime / fadeSpeed, 0f, 1f);
        fadeImage.color = color;
    }

    // 1 fades to black, -1 fades back.
    public void BeginFade(int direction)
    {
        fadeDirection = direction;
    }

    public void EndGame()
    {
        StartCoroutine(FadeToScreen(endGameScreen));
    }

    public void GameOver()
    {
        StartCoroutine(FadeToScreen(gameOverScreen));
    }

    private IEnumerator FadeToScreen(GameObject screen)
    {
        BeginFade(1);
        yield return new WaitForSeconds(fadeSpeed);
        screen.SetActive(true);
    }
}
