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
    /// Objects turn off as the first fade begins and turn on only after both waits; with waitTime 1
    /// that is about 2 seconds later.
    /// </summary>
    private IEnumerator DisableEnable()
    {
        screenFader.BeginFade(1);
        foreach (GameObject comp in disableComponents)
        {
            comp.SetActive(false);
        }
        yield return new WaitForSeconds(waitTime);
        screenFader.BeginFade(-1);
        yield return new WaitForSeconds(waitTime);
        foreach (GameObject comp in enableComponents)
        {
            comp.SetActive(true);
        }
    }
}
