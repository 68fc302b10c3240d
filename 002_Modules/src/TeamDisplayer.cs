/*
 * Keeps the team portraits packed from the first slot. Awake marks slots at or past the unlocked
 * count as locked. ToggleHero either adds a hero to the next free slot or removes one and shifts
 * the later heroes left, and Start may show a tooltip for a newly unlocked slot. selectedCount is
 * the number of filled slots, and AddHero never lets it pass the unlocked count.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Entity;
using Modules.Tutorial;
using UnityEngine;


using Core.Enum;

/// <summary>
/// Display and handle how the player team is arranged
/// </summary>
public class TeamDisplayer : MonoBehaviour
{
    [SerializeField]
    List<TeamDisplayerItem> heroPortraits;
    [SerializeField]
    private List<Modules.Tutorial.TutorialToolTipDisplayer> slotUnlockedToolTip;
    
    private int unlockedCount;
    private int selectedCount;
    private IProgressionModule progression;

    private void Awake()
    {
        progression = GameEngine.Module<IProgressionModule>();
        // Slots whose index is equal to or above this count are initialized as locked.
        unlockedCount = progression.PlayerProgression.GetUnlockedSlotCount();

        for (int i = 0; i < heroPortraits.Count; i++)
        {
            heroPortraits[i].Init(i >= unlockedCount, i,  progression.PlayerProgression.GetUnlockLevelForSlot(i));
        }
    }

    private void Start()
    {
        CheckForSlotUnlockedToolTip();
    }

    private void CheckForSlotUnlockedToolTip()
    {
        var tutorialShowned = GameEngine.Module<ITutorialModule>().GetTutorialCompleteOccurence(ETutorialSteps.ShowTeamSlot);
        // The tooltip shows when the tutorial completion count plus one is below the unlocked
        // count; with 0 completions and 3 unlocked slots, tooltip 0 is shown with 2 filled into
        // both strings.
        if (tutorialShowned + 1 < unlockedCount)
        {
            slotUnlockedToolTip[tutorialShowned].InitFormating((s) =>string.Format(s, (tutorialShowned+2).ToString()), (s) => string.Format(s, (tutorialShowned + 2).ToString()));
            slotUnlockedToolTip[tutorialShowned].DisplayToolTip(false);
        }
        
    }

    public void ToggleHero(EntityId heroId, bool isSelected)
    {
        if (isSelected)
        {
            AddHero(heroId);
        }
        else
        {
            RemoveHero(heroId);
        }
    }

    void AddHero(EntityId hero)
    {
        // Once the team is full, further additions are ignored.
        if (selectedCount >= unlockedCount)
        {
            return;
        }

        heroPortraits[selectedCount].Init(hero);
        selectedCount++;
    }

    void RemoveHero(EntityId hero)
    {
        if (selectedCount == 0)
        {
            return;
        }

        // If no slot holds the hero, nothing changes, including the count.
        for(int i =0; i < heroPortraits.Count; i++)
        {
            if(heroPortraits[i].CurrentId == hero)
            {
                //for instance if hero 2 is selected, change the team to normal.
                for (int j = i; j < heroPortraits.Count && j < unlockedCount; j++)
                {
                    if (j < heroPortraits.Count -1 && heroPortraits[j + 1].CurrentId != EntityId.Invalid)
                    {
                        heroPortraits[j].Init(heroPortraits[j + 1].CurrentId);
                    }
                    else
                    {
                        //display empty slot image
                        heroPortraits[j].ClearHero();
                        break;
                    }
                }
                selectedCount--;
                break;
            }
        }
    }

    public void Dispose()
    {
        foreach (TeamDisplayerItem item in heroPortraits)
        {
            item.Dispose();
        }
    }
}
