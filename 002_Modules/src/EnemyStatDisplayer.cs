/*
 * Shows one chosen stat of a monster and keeps it current. It subscribes to the monster's
 * stat-changed event, and the handler rewrites the label. Each UpdateStat moves the subscription
 * to the new monster, and OnDestroy removes it.
 */
using Core.Enum;
using Modules.Character;
using Modules.AlbeTiaStats;
using TMPro;
using UnityEngine;

public class EnemyStatDisplayer : MonoBehaviour
{
    [SerializeField]
    private EStat stat;

    [SerializeField]
    private TextMeshProUGUI valueText;

    private BaseMonster currentEnemy;

    public void UpdateStat(BaseMonster enemy)
    {
        valueText.text = enemy.GetStat(stat).ToString();

        // A fresh delegate for the same method and target compares equal, so these removals detach
        // the earlier subscription.
        if (currentEnemy != null)
            currentEnemy.UnRegisterStatModifiedEvent(stat, new Stat.OnStatModified(UpdateMonsterStat));

        // The new enemy is also unsubscribed first, so passing the same monster twice does not
        // register the handler twice.
        if (enemy != null)
            enemy.UnRegisterStatModifiedEvent(stat, new Stat.OnStatModified(UpdateMonsterStat));

        enemy.RegisterStatModifiedEvent(stat, new Stat.OnStatModified(UpdateMonsterStat));
        currentEnemy = enemy;
        // Redraws with the current value; only the first argument is read.
        UpdateMonsterStat(enemy.GetStat(stat), 0, 0);
    }

    private void OnDestroy()
    {
        if (currentEnemy != null)
            currentEnemy.UnRegisterStatModifiedEvent(stat, new Stat.OnStatModified(UpdateMonsterStat));
        currentEnemy = null;
    }

    public virtual void UpdateMonsterStat(BaseMonster enemy)
    {
        valueText.text = enemy.GetStat(stat).ToString();
    }

    public virtual void UpdateMonsterStat(int current, int min, int max)
    {
        // Event handler: only the current value is shown, and min and max are ignored.
        valueText.text = current.ToString();
    }
}
