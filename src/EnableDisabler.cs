/*
 * Switches sets of GameObjects on and off, either at once or hidden behind a screen fade. The fade
 * wait comes from ScreenFader.fadeSpeed, read in Start, so StartEnableDisable relies on Start
 * having run.
 */
using UnityEngine;
using System.Collections;

public class EnableDisabler : MonoBehaviour
{
    public GameObject[] enableComponents;
    public GameObject[] disableComponents;
    public bool enableFade;

    private ScreenFader screenFader;
    private float waitTime;

    // Use this for initialization
    void Start()
    {
        screenFader = GameObject.Find("UI").GetComponent<ScreenFader>();
        waitTime = screenFader.fadeSpeed;
    }

    public void StartEnableDisable()
    {
        if (enableFade)
        {
            StartCoroutine(DisableEnable());
        }
        else
        {
            EnableDisable();
        }
    }

    private void EnableDisable()
    {
        foreach (GameObject comp in enableComponents)
        {
            comp.SetActive(true);
        }

        foreach (GameObject comp in disableComponents)
        {
            comp.SetActive(false);
        }
    }

    /// <summary>
    /// Objects switch once the fade out has had waitTime to darken the screen, before it fades back
    /// in.
    /// </summary>
    private IEnumerator DisableEnable()
    {
        screenFader.BeginFade(1);
        yield return new WaitForSeconds(waitTime);
        foreach (GameObject comp in disableComponents)
        {
            comp.SetActive(false);
        }
        foreach (GameObject comp in enableComponents)
        {
            comp.SetActive(true);
        }
        screenFader.BeginFade(-1);
    }
}
