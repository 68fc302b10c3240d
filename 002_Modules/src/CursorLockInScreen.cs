/*
 * Keeps the mouse cursor confined to the game window across scene loads. Start confines it and
 * records the screen size and full-screen state, then a coroutine checks once a second. It
 * confines the cursor again when the size changed, when the game was or is full screen, or when
 * the left mouse button is held at that check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CursorLockInScreen : MonoBehaviour {

    private int height, width;
    private bool fullScreen;
    
    private void Start()
    {
        height = Screen.height;
        width = Screen.width;
        fullScreen = Screen.fullScreen;

        Cursor.lockState = CursorLockMode.Confined;

        // Surviving scene loads keeps the checking coroutine running after a scene change.
        DontDestroyOnLoad(gameObject);

        StartCoroutine(Update_Internal());
    }

    System.Collections.IEnumerator Update_Internal()
    {
        int newHeight = 0;
        int newWidth = 0;
        bool newFullScreen = false;
        while(true)
        {
            //Wait a second to avoid doing this every frame
            yield return new WaitForSeconds(1.0f);

            newHeight = Screen.height;
            newWidth = Screen.width;
            newFullScreen = Screen.fullScreen;

            //Validate screen resolution and mouse click
            if (newHeight != height || newWidth != width || newFullScreen || fullScreen || Input.GetMouseButton(0))
            {
                height = newHeight;
                width = newWidth;
                fullScreen = newFullScreen;

                Cursor.lockState = CursorLockMode.Confined;
            }
        }
    }
}
