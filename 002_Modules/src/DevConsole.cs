/*
 * Debug canvas that survives scene loads and starts hidden. Initialize stores a callback, shows
 * the canvas and at once runs OnStartClick, which invokes the callback and destroys the console.
 */
using System;
using System.IO;
using Core.Config;
using Modules.Save;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class DevConsole : MonoBehaviour
{
    private Action callback;
    private int deleteSaveClickCount;

    [SerializeField] private Text deleteSaveGameText;

    private FileInfo inventorySaveFileInfo;
    [SerializeField] private GameObject mainContainer;

    private FileInfo saveGameFileInfo;

    public void CloseSaveGameEditor()
    {
        mainContainer.SetActive(true);
    }

    /// <summary>
    /// Needs three clicks. The first two only update the label to "(1/3)" and "(2/3)". The third
    /// deletes both save files, and later clicks fall through both branches and do nothing.
    /// </summary>
    public void DeleteSaveGame()
    {
        deleteSaveClickCount++;
        if (deleteSaveClickCount < 3)
        {
            deleteSaveGameText.text = "Delete Save Game (" + deleteSaveClickCount + "/3)";
        }
        else if (deleteSaveClickCount == 3)
        {
            saveGameFileInfo.Delete();
            inventorySaveFileInfo.Delete();
            deleteSaveGameText.text = "Save Game Deleted!";
        }
    }

    public void Initialize(Action callback)
    {
        this.callback = callback;

        GetComponent<Canvas>().enabled = true;
        CloseSaveGameEditor();
        OnStartClick();
    }

    public void OnStartClick()
    {
        // The callback runs before the destroy. If Initialize was never called, the callback is
        // null and this throws.
        callback();
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// Hidden in Awake, so the canvas appears only once Initialize enables it.
    /// </summary>
    private void Awake()
    {
        GetComponent<Canvas>().enabled = false;
        DontDestroyOnLoad(gameObject);
    }
}
