/*
 * Shows a monster attack's localized name with its attack and damage values, each scaled by the
 * monster's percentage multiplier stat.
 */
using Core.Enum;
using Core.Interface;
using I2.Loc;
using TMPro;
using UnityEngine;

public class EnemyAttackDisplayer : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI attackValueText;
    [SerializeField]
    private TextMeshProUGUI damageValueText;
    [SerializeField]
    private TextMeshProUGUI attackNameText;

    public void UpdateAttack(IEntity monster, MonsterAttackText attack)
    {
        damageValueText.text = GetModifiedStat(monster, attack.damageValue, EStat.DamageMultiplier).ToString();
        attackValueText.text = GetModifiedStat(monster, attack.attackValue, EStat.AttackMultiplier).ToString();
        attackNameText.text = LocalizationManager.GetTermTranslation(attack.attackName);
    }

    public int GetModifiedStat(IEntity source, int damage, EStat statMultiplier)
    {
        // The stat is a percent: damage 12 with a multiplier of 150 gives 18. Mathf.RoundToInt
        // rounds halves to even, so 5 at 50 gives 2.
        return Mathf.RoundToInt(damage * (source.GetStat(statMultiplier) / 100f));
    }
}
