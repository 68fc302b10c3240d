/*
 * Level-up screen that hands the rewards, completion callback and level from a LevelUpScreenInfo
 * to its panel. ShowNextLevel does the same with new info without going through Show.
 */
using Core.Interface;
using Modules.Progression;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelUpScreen : MonoBehaviour, IScreen {
    [SerializeField] private LevelUpPanel panel;

    private LevelUpScreenInfo info;

    public GameObject GameObject => gameObject;

    public Coroutine Hide() {
        return null;
    }

    public void HideImmediate() {

    }

    public Coroutine Show(params object[] param) {
        // The first argument must be a LevelUpScreenInfo; otherwise info is null and the next line
        // throws.
        info = param[0] as LevelUpScreenInfo;
        panel.Init(info.rewards, info.OnDone, info.Level);
        return null;
    }

    public void ShowNextLevel(LevelUpScreenInfo info) {
        panel.Init(info.rewards, info.OnDone, info.Level);
    }

    public Coroutine ShowImmediate(params object[] param) {
        return null;
    }
}

public class LevelUpScreenInfo {
    public Action OnDone;
    public List<PlayerProgressionReward> rewards;
    public int Level;
}
