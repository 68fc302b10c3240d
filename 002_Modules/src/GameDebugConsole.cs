/*
 * Opens the debug console when key and altKey are held together (default D with Left Shift) or
 * when four or more touches are down. After opening, it blocks reactivation for one second so that
 * holding the keys does not reopen it every frame.
 */
using AlleTo.DebugConsole;
using UnityEngine;

public class GameDebugConsole : DebugConsole
{
    [SerializeField] private KeyCode key = KeyCode.D;
    [SerializeField] private KeyCode altKey = KeyCode.LeftShift;
    private bool canBeActivated = true;

    private void Update()
    {
        if (canBeActivated)
        {
            if ((Input.GetKey(key) && Input.GetKey(altKey)) || Input.touches.Length >= 4)
            {
                canBeActivated = false;
                // Invoke finds the method by its string name, so renaming ResetCanBeActivated
                // silently stops the reset and leaves the console unopenable.
                Invoke("ResetCanBeActivated", 1.0f);
                Activate();
            }
        }
    }

    private void ResetCanBeActivated()
    {
        canBeActivated = true;
    }
}
