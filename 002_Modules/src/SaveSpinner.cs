using System.Collections;
using System.Collections.Generic;
using Core.Interface;
using UnityEngine;

/// <summary>
/// Shows a spinner for at least spinnerDuration seconds after the most recent ShowSpinner call.
/// </summary>
public class SaveSpinner : MonoBehaviour, IScreen
{
    //-------- Editor --------
    [SerializeField]
    private float spinnerDuration = 1f;
    [SerializeField]
    private GameObject spinner;

    //-------- Private --------
    private float timer;    
    private Coroutine timerRoutine;

    //------------------------------------Implementing IScreen--------------------------------

    //-------- IScreen interface methods --------
    public UnityEngine.GameObject GameObject
    {
        get { return gameObject; }
    }

    public Coroutine Hide()
    {
        // Stopping the coroutine also hides the spinner and clears timerRoutine.
        if (timerRoutine != null)
        {
            StopCoroutine(timerRoutine);
            timerRoutine = null;
            spinner.SetActive(false);
        }

        return null;
    }

    public void HideImmediate()
    {
        Hide();
    }

    public Coroutine Show(params object[] param)
    {
        return null;
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }
    
    //-------- Methods --------

    public void ShowSpinner()
    {
        // A repeated call only resets the countdown, so the running coroutine stretches the
        // display rather than a second one starting.
        timer = spinnerDuration;
        if (timerRoutine == null)
        {
            timerRoutine = StartCoroutine(Timer());
        }
    }

    private IEnumerator Timer()
    {
        spinner.SetActive(true);
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            yield return null;
        }
        spinner.SetActive(false);
        // Cleared on finish (or in Hide), so the next ShowSpinner can start a new routine.
        timerRoutine = null;
    }

}
