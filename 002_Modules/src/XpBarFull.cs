/*
 * Full XP bar that fills an image by current XP over the XP needed for the next level and moves a
 * marker to the same fraction. It also shows a level line with the player's Steam persona name. It
 * subscribes to the progression's events and refreshes once in Awake.
 */
using Core.Interface;
using Modules.Progression;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class XpBarFull : MonoBehaviour {

    [SerializeField] private Image fillXp;
    [SerializeField] private TextMeshProUGUI xpText;
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private RectTransform xpMarker;

    private IPlayerProgression progression;

    private void Awake() {
        progression = GameEngine.Module<IProgressionModule>().PlayerProgression;
        progression.OnLevelUp += OnLevelModified;
        progression.OnXpModified += OnXpModified;
        OnXpModified(progression.Experience);
        OnLevelModified(progression.Level, null);
    }

    private void OnXpModified(int xp) {
        var requiredXp = progression.GetRequiredExperience(progression.Level + 1);
        var fillXpValue = (float)xp / requiredXp;
        fillXp.fillAmount = fillXpValue;
        xpText.text = ScriptLocalization.Get("Global/Progression/XP_ID").Replace("{CURRENT_XP}", xp.ToString()).Replace("{REQUIRED_XP}", requiredXp.ToString());
        // Both anchors' x values are set to the fill fraction and the x offset is zeroed, so the
        // marker sits at that share of its parent's width; 0.25 puts it a quarter of the way
        // along.
        xpMarker.anchorMin = new Vector2(fillXpValue, xpMarker.anchorMin.y);
        xpMarker.anchorMax = new Vector2(fillXpValue, xpMarker.anchorMax.y);
        xpMarker.anchoredPosition = new Vector2(0, xpMarker.anchoredPosition.y);
    }

    private void OnLevelModified(int level, List<PlayerProgressionReward> rewards) {
        // The name stays empty when Steam is not initialized.
        var playerName = String.Empty;
        if(SteamManager.Initialized) {
            playerName = Steamworks.SteamFriends.GetPersonaName();
        }
        levelText.text = ScriptLocalization.Get("Global/Progression/PlayerLevel_ID").Replace("{PLAYER_NAME}", playerName).Replace("{PLAYER_LEVEL}", level.ToString());
    }

    private void OnDestroy() {
        progression.OnLevelUp -= OnLevelModified;
        progression.OnXpModified -= OnXpModified;
    }
}
