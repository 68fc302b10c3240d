/*
 * Shows the loot panel for the item loot passed in a ScrapLootScreenInfo and returns the panel's
 * coroutine so the caller can wait for it; hiding does nothing here.
 */
using Core.Interface;
using Modules.Reward;
using UnityEngine;


public class ScrapLootScreen : MonoBehaviour, IScreen
{
    [SerializeField]
    private LootPanel lootPanel;
    [SerializeField]
    private GameObject blocker;

    private ScrapLootScreenInfo info;

    //------------------------------------Implementing IScreen--------------------------------

    //-------- IScreen interface methods --------
    public UnityEngine.GameObject GameObject
    {
        get { return gameObject; }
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
        // Expects the info as the first parameter; any other type leaves info null.
        info = param[0] as ScrapLootScreenInfo;
        lootPanel.gameObject.SetActive(true);

        return lootPanel.ShowLoot(info.itemLoot, 0);
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return null;
    }
}

public class ScrapLootScreenInfo
{
    public ItemLoot itemLoot;
    /// <summary>
    /// Defaults to an empty action so it can be invoked without a null check.
    /// </summary>
    public System.Action OnLootDone = () => { };
}
