/*
 * Extends the life bar for monsters with a turn-order tag, a line-of-sight icon, and monster stat
 * and detail tooltips. It listens to the static turn event from Awake until OnDestroy, and
 * replaces the base stat setup with the monster displayer.
 */
using Core.Interface;
using Modules.Character;
using TMPro;
using UnityEngine;

public class MonsterLifeBar : LifeBar
{
    [SerializeField]
    private GameObject monsterIcon;
    [SerializeField]
    private GameObject monsterNumber;
    [SerializeField]
    private GameObject lineOfSightIcon;
    [SerializeField]
    private TextMeshProUGUI orderTagText;
    [SerializeField]
    private EnemyStatDisplayer acMonsterDisplayer;
    [SerializeField]
    private ToolTipDisplayer monsterDetailDisplayer;

    protected override void Awake()
    {
        base.Awake();
        LifeBarSystem.OnUpdateMonstersTurn += UpdateMonsterTurn;
    }

    protected override void SetupAcStatDisplayer()
    {
        // Called from the Owner setter; Owner must be a BaseMonster, since the cast throws
        // otherwise.
        acMonsterDisplayer.UpdateStat((BaseMonster)Owner);
    }

    public void SetupMonsterDetail(BaseMonster monster)
    {
        monsterDetailDisplayer.InitWithEnemyDetail(monster);
    }
    
    public override void OnDestroy()
    {
        // Unhooked before the base method clears owner and its own subscriptions.
        LifeBarSystem.OnUpdateMonstersTurn -= UpdateMonsterTurn;
        base.OnDestroy();
    }

    private void UpdateMonsterTurn(IEntity monster, int turnIndex, bool phaseStart = true)
    {
        //if start show the number, false hide it
        if (phaseStart)
        {
            // On phase start only the bar of the matching monster shows its turn number; on phase
            // end every bar resets to hidden with a dash, whichever monster was passed.
            if (monster.Equals(owner))
            {
                monsterNumber.SetActive(true);
                orderTagText.text = turnIndex.ToString();
                monsterIcon.SetActive(true);
            }
        }
        else
        {
            monsterNumber.SetActive(false);
            orderTagText.text = "-";
            monsterIcon.SetActive(false);
        }
    }
    
    public void ToggleLineOfSightIcons(bool isEnabled)
    {
        lineOfSightIcon.SetActive(isEnabled);
    }
}
