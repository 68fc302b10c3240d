/*
 * Extends AttackSpell with inspector-set data for hero spells and exposes all of it read-only:
 * range bounds, area of effect, starting charges, behaviour flags and a list of availability
 * rules. UsableHeroAttackSpell copies the charge count and flags from it and calls
 * InitAvailabilityRules in its constructor. Its own Available combines its charge count with this
 * class's rules. HypnoticPatternAttackSpell runs the base spell and then checks the targets for an
 * achievement condition.
 */
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Actions;
using Modules.Board;
using Modules.AttackSpell;

namespace Modules.AttackSpell
{
    public class HeroAttackSpell : AttackSpell
    {
        [UnityEngine.SerializeField]
        protected PathfindingRange minRange;

        [UnityEngine.SerializeField]
        protected PathfindingRange maxRange;

        [UnityEngine.SerializeField]
        protected AreaOfEffect areaOfEffect;

        /// <summary>
        /// UsableHeroAttackSpell copies this as its starting count and never decrements a negative
        /// value, so a negative count never runs out.
        /// </summary>
        [UnityEngine.SerializeField]
        protected int charges = 1;

        [UnityEngine.SerializeField]
        protected bool hasCustomComputeRange = false;

        [UnityEngine.SerializeField]
        protected bool autoCastOnSelf = false;

        [UnityEngine.SerializeField]
        protected bool noTarget = false;

        [UnityEngine.SerializeField]
        protected List<HeroAttackSpellAvailabilityRule> availability = new List<HeroAttackSpellAvailabilityRule>();

        [UnityEngine.SerializeField]
        protected bool notRechargeable = false;

        #region AttackSpell

        /// <summary>
        /// Initialises each rule in list order; UsableHeroAttackSpell calls this from its
        /// constructor.
        /// </summary>
        public void InitAvailabilityRules() 
        {
            foreach(var av in availability)
            {
                av.Init();
            }
        }

        public PathfindingRange MinRange { 
            get
            { 
                return minRange;
            }
        }

        public PathfindingRange MaxRange { 
            get
            { 
                return maxRange;
            }
        }

        public AreaOfEffect AreaOfEffect { 
            get
            { 
                return areaOfEffect;
            }
        }

        public int Charges { 
            get
            { 
                return charges;
            }
        }

        public bool HasCustomComputeRange { 
            get
            { 
                return hasCustomComputeRange;
            }
        }

        /// <summary>
        /// This is null unless a subclass overrides it, and GetAvailableTargets likewise returns a
        /// new empty list by default.
        /// </summary>
        public virtual HeroAttackSpell StoredAttackSpell { 
            get
            { 
                return null;
            }
        }
        
        public bool AutoCastOnSelf { 
            get
            { 
                return autoCastOnSelf;
            }
        }
        
        public virtual List<IEntity> GetAvailableTargets(Character.BaseHero hero, List<IEntity> targetInDefaultRange)
        {
            return new List<IEntity>();
        }

        public bool NoTarget {
            get
            {
                return noTarget;
            }
        }

        /// <summary>
        /// A logical AND of the rules that stops at the first failure. An empty list gives true,
        /// and rules [true, false, true] return false without validating the third.
        /// </summary>
        public bool Available {
            get
            {
                bool result = true;
                foreach(var av in availability)
                {
                    result = av.Validate();
                    if(!result)
                        break;
                }
                return result;
            }
        }

        public bool NotRechargeable {
            get
            {
                return notRechargeable;
            }
        }
        #endregion
    }
}
public class HypnoticPatternAttackSpell : Modules.AttackSpell.HeroAttackSpell
{
    public override System.Collections.IEnumerator UseAttackSpell(Core.Interface.IEntity source, System.Collections.Generic.List<Core.Interface.IEntity> targets, Core.DataTypes.SquareId squareId = null)
    {
        // The base spell's enumerator is yielded first, so the count below runs only after it.
        yield return base.UseAttackSpell(source, targets, null);

        //Vegepygmy specific achievement challenge
        int chiefTainCount = targets.Count(x => x.Id == new Core.DataTypes.EntityId("VegepygmyChieftain"));
        int spawnableCount = targets.Count(x => x.Id == new Core.DataTypes.EntityId("VegepygmyWarriorSpawnable"));

        // The counts must match exactly. One chieftain with three spawnable warriors succeeds,
        // while one chieftain with four warriors, or two chieftains, do not.
        if(chiefTainCount == 1 && spawnableCount == 3)
        {
            // The achievement module is looked up only when the condition holds.
            Core.Interface.IAchievementModule achievementModule = GameEngine.Module<Core.Interface.IAchievementModule>();
            achievementModule.SucceedVegepygmyChallenge();
        }
    }
}
