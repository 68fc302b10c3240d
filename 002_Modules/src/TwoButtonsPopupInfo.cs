/*
 * Read-only bundle of a popup's callback and the localization keys for its description and two
 * choice labels, all fixed at construction.
 */
using System;

public class TwoButtonsPopupInfo
{
    private Action<int> callback;
    private string description;
    private string firstChoice;
    private string secondChoice;

    public TwoButtonsPopupInfo(Action<int> callback, string description, string firstChoice, string secondChoice)
    {
        this.callback = callback;
        this.description = description;
        this.firstChoice = firstChoice;
        this.secondChoice = secondChoice;
    }
    
    #region Properties

    public string SecondChoice
    {
        get { return secondChoice; }
    }

    public string FirstChoice
    {
        get { return firstChoice; }
    }

    public string Description
    {
        get { return description; }
    }

    /// <summary>
    /// Receives the choice index passed to the popup's OnChoiceClick.
    /// </summary>
    public Action<int> Callback
    {
        get { return callback; }
    }

    #endregion
}
