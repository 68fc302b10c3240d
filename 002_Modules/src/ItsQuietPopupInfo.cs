/*
 * Carries the callback the ItsQuiet popup invokes with the chosen option; it is set once at
 * construction.
 */
using Core.Interface;
using System;

public class ItsQuietPopupInfo {
    
    private Action<ItsQuiet_Choice> callback;

    public ItsQuietPopupInfo(Action<ItsQuiet_Choice> callback) {
        this.callback = callback;
    }

    public Action<ItsQuiet_Choice> Callback => callback;
}
