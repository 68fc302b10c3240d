/*
 * Carries a hero pack and the callback to run once its unlock popup has finished.
 */
using System;

using Core.Interface;
using Modules.Inventory;

public class HeroPackUnlockInfo
{
    private Action onDone;
    private HeroPackEntry heroPack;

    public HeroPackUnlockInfo(System.Action onDone, HeroPackEntry heroPack)
    {
        this.onDone = onDone;
        this.heroPack = heroPack;
    }

    public HeroPackEntry HeroPack
    {
        get
        {
            return heroPack;
        }
    }

    public Action OnDone
    {
        get
        {
            return onDone;
        }
    }
}
