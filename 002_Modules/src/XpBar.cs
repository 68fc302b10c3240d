/*
 * Compact XP bar that shows the player's progress toward the next level and the current level. It
 * subscribes to the progression's level-up and XP events and refreshes once in Awake. Both
 * handlers ignore their arguments and rebuild everything from the progression.
 */
using Core.Interface;
using Modules.Progression;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class XpBar : MonoBehaviour {

    [SerializeField] private Image fillXp;
    [SerializeField] private TextMeshProUGUI xpText;
    [SerializeField] private TextMeshProUGUI levelText;

    private IPlayerProgression progression;

    private void Awake() {
        progression = GameEngine.Module<IProgressionModule>().PlayerProgression;
        progression.OnLevelUp += OnLevelModified;
        progression.OnXpModified += OnXpModified;
        OnXpModified(progression.Experience);
        OnLevelModified(progression.Level, null);
    }

    private void OnLevelModified(int newLevel, List<PlayerProgressionReward> rewards) {
        UpdateText();
    }

    private void OnXpModified(int xp) {
        UpdateText();
    }

    private void UpdateText() {
        var currentXp = progression.Experience;
        var requiredXp = progression.GetRequiredExperience(progression.Level + 1);
        // This is the fraction of the XP needed for the next level; for example, 150 of 300 gives
        // 0.5.
        var fillXpValue = (float)currentXp / requiredXp;
        fillXp.fillAmount = fillXpValue;
        // Placeholders in the localized templates are replaced with the live values.
        xpText.text = ScriptLocalization.Get("Global/Progression/PlayerLevel_XP_ID").Replace("{CURRENT_XP}", currentXp.ToString()).Replace("{REQUIRED_XP}", requiredXp.ToString());
        levelText.text = I2.Loc.LocalizationManager.GetTermTranslation("Global/Progression/PlayerLevel_Level_ID").Replace("{PLAYER_LEVEL}", progression.Level.ToString());
    }

    private void OnDestroy() {
        // Unsubscribe so the progression holds no handlers of a destroyed bar.
        progression.OnLevelUp -= OnLevelModified;
        progression.OnXpModified -= OnXpModified;
    }
}
