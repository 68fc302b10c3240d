/*
 * Fills bracketed placeholder tokens in localized text with numbers computed from a spell, an item
 * or a status and the entities involved. Each ReplaceDynamicValues overload skips text that has no
 * '[' at all. Otherwise it collects every bracketed token with GetKeys and replaces only the
 * tokens found in its own lookup table. The tables map each token to a private getter, which reads
 * stats from the source or owner entity and returns the value as a string.
 */
using Core.Enum;
using Core.Interface;
using Modules.AttackSpell;
using Modules.AlbeTiaStatus;
using Modules.Inventory;
using Modules.Quest;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocUtil {

    /// <summary>
    /// Tokens usable in spell text; each getter receives the spell and the casting entity.
    /// </summary>
    private static Dictionary<string, Func<AttackSpell, IEntity, string>> spellKeys = new Dictionary<string, Func<AttackSpell, IEntity, string>>()
    {
        { "[HEAL_VALUE]", GetHealValue },
        { "[MAGEARMOR_BONUS]", GetMageArmorBonus },
		{ "[UTILITY_BONUS]", GetUtilityBonus },
        { "[FIRESHIELD_DMG]", GetFireShieldBonus }
    };

    private static Dictionary<string, Func<ItemData, IEntity, string>> itemKeys = new Dictionary<string, Func<ItemData, IEntity, string>>()
    {
        { "[DEFENSE_BONUS]", GetDefenseBonus },
        { "[HEROISM_VALUE]", GetHeroismBonus }
    };

	/// <summary>
	/// Status getters read the affected entity through Owner and the applying entity through
	/// Source.
	/// </summary>
	private static Dictionary<string, Func<StatusInfo, string>> statusKeys = new Dictionary<string, Func<StatusInfo, string>>()
	{
		{ "[SONG_OF_REST_HEAL]", GetSongOfRestStatusBonus },
		{ "[HEROISM_BOOST]", GetHeroismStatusBonus },
		{ "[HEROISM_DRAGONBAIT_BOOST]", GetHeroismDragonbaitStatusBonus }
	};

	public static string ReplaceDynamicValues(string text, AttackSpell spell, IEntity source) {
        if (!TextHasDynamicValue(text))
            return text;

        var keys = GetKeys(text);
        foreach (var key in keys) {
            // A token with no entry in this overload's table stays in the text verbatim, brackets
            // included.
            if (!spellKeys.ContainsKey(key))
                continue;

            var replaceValue = spellKeys[key](spell, source);
            // Replace swaps every occurrence at once, so a token that appears twice is filled on
            // the first pass and the later duplicate key changes nothing.
            text = text.Replace(key, replaceValue);
        }

        return text;
    }

    public static string ReplaceDynamicValues(string text, StatusInfo statusInfo) {
        if (!TextHasDynamicValue(text))
            return text;

        var keys = GetKeys(text);
        foreach (var key in keys) {
            if (!statusKeys.ContainsKey(key))
                continue;

            var replaceValue = statusKeys[key](statusInfo);
            text = text.Replace(key, replaceValue);
        }

        return text;
    }

    public static string ReplaceDynamicValues(string text, ItemData item, IEntity source) {
        if (!TextHasDynamicValue(text))
            return text;

        var keys = GetKeys(text);
        foreach (var key in keys) {
            if (!itemKeys.ContainsKey(key))
                continue;

            var replaceValue = itemKeys[key](item, source);
            text = text.Replace(key, replaceValue);
        }

        return text;
    }

	#region Util

    private static bool TextHasDynamicValue(string text) {
        return text.Contains("[");
    }

    /// <summary>
    /// Scans for each '[' and takes the text up to the next ']' inclusive, so "Heals [HEAL_VALUE]."
    /// yields "[HEAL_VALUE]". With "[a[b]", both "[a[b]" and "[b]" are returned.
    /// </summary>
    private static List<string> GetKeys(string text) {
        var result = new List<string>();
        for (int i = 0; i < text.Length; i++) {
            if (text[i] != '[')
                continue;

            var nextAngleBracket = text.IndexOf("]", i);
            // A '[' with no closing ']' after it ends the scan, because no later '[' can have one
            // either.
            if (nextAngleBracket < 0)
                break;

            result.Add(text.Substring(i, (nextAngleBracket - i) + 1));
        }

        return result;
    }

    #endregion

    #region Spell

    private static string GetHealValue(AttackSpell spell, IEntity source) {
        return spell.GetHealFromEffects(source, EHitResult.Hit).ToString();
    }

    private static string GetMageArmorBonus(AttackSpell spell, IEntity source) {
        // The base value is one, plus the utility damage bonus; a bonus of 2 gives "3".
        return (1 + source.GetStat(EStat.DamageBonusUtility)).ToString();
    }

	private static string GetUtilityBonus(AttackSpell spell, IEntity source) {
		var bonus = source.GetStat(EStat.DamageBonusUtility);
		// This returns an appended term rather than a bare number: a bonus of 2 gives " + 2",
		// while zero or a negative bonus gives an empty string, so the token vanishes.
		return bonus > 0 ? $" + {bonus}" : string.Empty;
	}

    private static string GetFireShieldBonus(AttackSpell spell, IEntity source) {
        var bonus = source.GetStat(EStat.DamageBonusDaily);
        // A bonus of 3 gives "4". Any bonus of zero or below gives "1", so the shown value never
        // drops under one.
        return bonus > 0 ? (1 + bonus).ToString() : "1";
    }

    #endregion


    #region Item

    private static string GetDefenseBonus(ItemData item, IEntity source) {
        var currentDefense = source.GetStatInfo(EStat.ArmorClass).defaultValue;
        // This is the gain from a 10% rise in the armor class default value, after rounding: a
        // default of 20 gives 22 - 20 = "2".
        return (Mathf.RoundToInt(currentDefense * 1.1f) - currentDefense).ToString();
    }

    private static string GetHeroismBonus(ItemData item, IEntity source) {
        var currentHealth = source.GetStatInfo(EStat.HitPoints).defaultMax;
        // This is the gain from a 20% rise in the hit point defaultMax, not the current hit
        // points: 50 gives 60 - 50 = "10".
        return (Mathf.RoundToInt(currentHealth * 1.2f) - currentHealth).ToString();
    }

    private static string GetHeroismStatusBonus(StatusInfo statusInfo) {
        var currentHealth = statusInfo.Owner.GetStatInfo(EStat.HitPoints).defaultMax;
        return (Mathf.RoundToInt(currentHealth * 1.2f) - currentHealth).ToString();
    }

	private static string GetHeroismDragonbaitStatusBonus(StatusInfo statusInfo) {
		var currentHealth = statusInfo.Owner.GetStatInfo(EStat.HitPoints).defaultMax;
		// The same 20% gain is taken on the owner's hit point maximum, plus the source entity's
		// utility bonus: a maximum of 50 and a bonus of 2 give "12".
		return (Mathf.RoundToInt(currentHealth * 1.2f) - currentHealth + statusInfo.Source.GetStat(EStat.DamageBonusUtility)).ToString();
	}

	private static string GetSongOfRestStatusBonus(StatusInfo statusInfo) {
		// The base value is two, plus the source's daily and general damage bonuses: with 1 and 3
		// the result is "6".
		return (2 + statusInfo.Source.GetStat(EStat.DamageBonusDaily) + statusInfo.Source.GetStat(EStat.DamageBonus)).ToString();
	}

	#endregion
}
