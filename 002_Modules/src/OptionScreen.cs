/*
 * Runs the options screen that hosts the audio, video, hero pack and controls panels. Show
 * animates in, fills the version label as the application version plus "[r.<revision>]", and
 * activates the terms-of-use panel. The back and confirm buttons decide which panels keep their
 * edits. Both then animate out and raise OnCloseRequest only when that animation ends.
 */
using System;
using Core.Enum;
using Core.Interface;
using TMPro;
using UnityEngine;

public class OptionScreen : AnimateScreenBehaviour, IScreen
{
    /// <summary>
    /// Starts with an empty delegate, so raising it needs no null check even with no subscribers.
    /// </summary>
    public event Action OnCloseRequest = () => { };

    [SerializeField]
    private AudioPanel audioPanel;
    [SerializeField]
    private VideoPanel videoPanel;
    [SerializeField]
    private HeroPackPanel heroPackPanel;
    [SerializeField]
    private ControlsPanel controlsPanel;
    [SerializeField]
    private TermOfUsesPanel termOfUsesPanel;
    [SerializeField]
    private TextMeshProUGUI versionTxt;

    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
    }

    public Coroutine Hide()
    {
        return null;
    }

    public void HideImmediate()
    {
    }

    public Coroutine Show(params object[] param)
    {
        AnimateIn();
        versionTxt.text = Application.version + "[r." + VersionUtil.Revision + "]";
        termOfUsesPanel.gameObject.SetActive(true);
        return null;
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }

    public void OnBackClick()
    {
        // Going back still saves audio, reverts the video and controls edits, and leaves the hero
        // pack buffer unsaved.
        audioPanel.SaveChanges();
        videoPanel.CancelChanges();
        controlsPanel.CancelChanges();
        Close();
    }

    public void OnConfirmClick()
    {
        audioPanel.SaveChanges();
        videoPanel.SaveChanges();
        // Only confirm saves the hero pack choices.
        heroPackPanel.SaveChanges();
        controlsPanel.SaveChanges();
        Close();
    }

    public void TermOfUseClick()
    {
        termOfUsesPanel.Show();
    }

    private void Close()
    {
        // The close request is raised from the outro callback, so listeners such as the pause menu
        // unload the screen only after it has finished animating.
        AnimateOut(delegate
            {
                OnCloseRequest();
            });
    }
}
