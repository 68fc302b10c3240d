/*
 * Phase indicator image that swaps between an active and an inactive sprite. It starts inactive in
 * Awake, and PhasePanel and HeroPhasePanelSection switch it through ToggleActivation.
 */
using Core.Interface;
using UnityEngine;
using UnityEngine.UI;

public class PhaseIcon : MonoBehaviour
{
    #region Editor

    [SerializeField] protected Image icon;
    [SerializeField] protected Sprite iconActiveSprite;
    [SerializeField] protected Sprite iconInactiveSprite;

    [SerializeField] protected Animator animator;

    private IGameSessionModule sessionModule;

    #endregion

    #region Callback methods

    private void Awake()
    {
        ToggleActivation(false);
    }

    #endregion

    public void ToggleActivation(bool isActive)
    {
        icon.sprite = isActive ? iconActiveSprite : iconInactiveSprite;
    }
}
