/*
 * Popup that reports the player's choice, encounter or monster, through the callback in the
 * ItsQuietPopupInfo passed to Show.
 */
using Core.Interface;
using UnityEngine;

public class ItsQuietPopup : MonoBehaviour, IScreen {

    private ItsQuietPopupInfo popupInfo;

    public GameObject GameObject => gameObject;

    public Coroutine Hide() {
        return null;
    }

    public void HideImmediate() {

    }

    public Coroutine Show(params object[] param) {
        // The info is replaced only when exactly one ItsQuietPopupInfo is passed; otherwise the
        // previous one stays, and the buttons do nothing if none was ever set.
        if(param != null && param.Length == 1 && param[0] is ItsQuietPopupInfo) {
            this.popupInfo = param[0] as ItsQuietPopupInfo;
        }
        return null;
    }

    public Coroutine ShowImmediate(params object[] param) {
        return null;
    }

    public void OnEncounterClick() {
        if(popupInfo != null) {
            popupInfo.Callback.Invoke(ItsQuiet_Choice.Encounter);
        }
    }

    public void OnMonsterClick() {
        if(popupInfo != null) {
            popupInfo.Callback.Invoke(ItsQuiet_Choice.Monster);
        }
    }
}
