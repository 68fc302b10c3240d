/*
 * Icon for one action slot. Init picks the bonus or default sprite, and UseAction switches to the
 * used sprite and sets Used, which Init does not reset. Dispose destroys the object.
 */
using Modules.GamePhases;
using UnityEngine;
using UnityEngine.UI;

public class PhaseActionVisual : MonoBehaviour
{
    [SerializeField] private Sprite defaultSprite;
    [SerializeField] private Sprite bonusSprite;
    [SerializeField] private Sprite usedSprite;

    [SerializeField] private Image icon;
    private bool used = false;
    public bool Used { get => used; }

    public void Init(bool isBonus)
    {
        icon.sprite = isBonus ? bonusSprite : defaultSprite;
    }

    public void UseAction()
    {
        used = true;
        icon.sprite = usedSprite;
    }

    public void Dispose()
    {
        Destroy(gameObject);
    }
}
