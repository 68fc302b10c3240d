/*
 * Villain that, when a hero is assigned, only refreshes its MonsterLifeBar details and does not
 * record the hero.
 */
using UnityEngine;

namespace Modules.Character
{
    public class BaseVillain : BaseMonster
    {
        public override void AssignHero(Core.Enum.EHero hero)
        {
            if (lifeBar != null && lifeBar.LifeBar is MonsterLifeBar)
            {
                (lifeBar.LifeBar as MonsterLifeBar).SetupMonsterDetail(this);
            }
            
        }
    }
}
