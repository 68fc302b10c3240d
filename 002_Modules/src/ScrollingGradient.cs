/*
 * Loops a progress value from 0 toward 1 over time seconds and, on each Update call while enabled,
 * raises OnColorUpdate with that value and the gradient colour at it.
 */
using System;
using UnityEngine;

[Serializable]
public class ScrollingGradient
{
    [SerializeField]
    private bool useGradient;
    [SerializeField]
    private Gradient gradient = new Gradient();

    [SerializeField] 
    private float time = 1f;
    private float timer = 0;

    public event Action<float, Color> OnColorUpdate;
    public bool UseGradient
    {
        get { return useGradient; }
    }

    public void Update()
    {
        if (!useGradient)
        {
            return;
        }
        
        timer += Time.deltaTime;

        if (timer >= time)
        {
            // Wraps to 0 without carrying the excess: with time 2, a timer reaching 2.1 restarts
            // at 0.
            timer = 0;
        }

        if (OnColorUpdate != null)
        {
            OnColorUpdate(timer/time, gradient.Evaluate(timer/time));
        }
    }
}
