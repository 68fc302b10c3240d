/*
 * Wraps one hero attack spell from an attack-spell request, adds a per-instance charge count, and
 * gates and forwards casts to the spell. The constructor copies the charge count and four flags
 * from the spell and initialises its availability rules. Init passes the owner on to the spell.
 * The other properties read the spell live, and Dispose drops the spell and disposes the request.
 */
using System;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Core.Enum;
using Modules.Board;
using Modules.Actions;

namespace Modules.AttackSpell
{
    public class UsableHeroAttackSpell
    {
        #region Events

        /// <summary>
        /// These events are static, so subscribers hear every instance. The empty default handlers
        /// let both events be raised without a null check.
        /// </summary>
        public static event Action<UsableHeroAttackSpell>   OnHeroAttackSpellUsed = a => {};
        public static event Action                          OnUpdateDisplayedSlots = () => {};
        
        #endregion

        /// <summary>
        /// Zero means spent, and a negative count is never decremented, so such a spell stays
        /// usable indefinitely. For example, a count of 2 allows two casts, after which Available
        /// is false.
        /// </summary>
        private int charges = 0;

        private IAttackSpellRequest request;

        private HeroAttackSpell attackSpell;
        /// <summary>
        /// These four flags are copied once in the constructor, so later changes on the spell are
        /// not seen here. MinRange, Available and the other forwarding properties read the spell
        /// each time instead.
        /// </summary>
        private bool hasCustomComputeRange;
        private bool autoCastOnSelf;
        private bool noTarget;
        private bool notRechargeable;

        public UsableHeroAttackSpell(IAttackSpellRequest request)
        {
            this.request = request;
            // The cast throws if the request holds a spell that is not a HeroAttackSpell.
            this.attackSpell = (HeroAttackSpell)request.attackSpell;
            this.charges = attackSpell.Charges;
            this.hasCustomComputeRange = attackSpell.HasCustomComputeRange;
            this.autoCastOnSelf = attackSpell.AutoCastOnSelf;
            this.noTarget = attackSpell.NoTarget;
            this.notRechargeable = attackSpell.NotRechargeable;
            attackSpell.InitAvailabilityRules(); 
        }

        public void Init(IEntity owner)
        {
            attackSpell.Init(owner);
        }

        public System.Collections.IEnumerator UseAttackSpell(IEntity source, List<IEntity> targets, SquareId squareId = null)
        {
            // A spent spell does nothing except yield once. Otherwise the charge is taken before
            // OnHeroAttackSpellUsed fires, so handlers see the reduced count, and
            // OnUpdateDisplayedSlots fires after the spell's enumerator has been yielded.
            if(charges != 0)
            {
                if(charges > 0)
                {
                    --charges;
                }

                OnHeroAttackSpellUsed(this);

                yield return attackSpell.UseAttackSpell(source, targets, squareId);

                OnUpdateDisplayedSlots();
            }

            yield return null;
        }

        public void ForceCancelSpell()
        {
            attackSpell.ForceStopAttackSpell();
        }

        public void AddCharge()
        {
            ++charges;
        }
        
        public void Dispose()
        {
            // After this, every property that reads the spell throws NullReferenceException.
            this.attackSpell = null;
            request.Dispose();
        }

        public bool Available {
            get
            {
                // False when the charges are spent or when any availability rule of the spell
                // fails.
                return (charges == 0 || !attackSpell.Available) ? false : true;
            }
        }

        public bool IsPassive {
            get
            {
                return attackSpell.IsPassive;
            }
        }

        public HeroAttackSpell AttackSpell {
            get
            {
                return attackSpell;
            }
        }

        public AttackSpellId Id {
            get
            {
                return attackSpell.Id;
            }
        }

        public EEntitySide TargetSide {
            get
            {
                return attackSpell.TargetSide;
            }
        }

        public PathfindingRange MinRange { 
            get
            { 
                return attackSpell.MinRange;
            }
        }

        public PathfindingRange MaxRange { 
            get
            { 
                return attackSpell.MaxRange;
            }
        }

        public AreaOfEffect AreaOfEffect { 
            get
            { 
                return attackSpell.AreaOfEffect;
            }
        }

        public EPowerType PowerType { 
            get
            { 
                return attackSpell.PowerType;
            }
        }

        public EPowerSubType PowerSubType {
            get
            {
                return attackSpell.PowerSubType;
            }
        }

        public bool ExcludeSelf { 
            get
            { 
                return attackSpell.ExcludeSelf;
            }
        }

        public IconId Icon {
            get
            {
                return attackSpell.Icon;
            }
        }

        public bool HasCustomComputeRange { 
            get
            { 
                return hasCustomComputeRange;
            }
        }

        public bool AutoCastOnSelf { 
            get
            { 
                return autoCastOnSelf;
            }
        }

        public bool NoTarget {
            get
            {
                return noTarget;
            }
        }

        public bool UseLos {
            get
            {
                return attackSpell.UseLos;
            }
        }

        public bool CanBeRefund {
            get
            {
                // True only at exactly zero charges, so a negative, unlimited count is never
                // refundable.
                return (charges == 0);
            }
        }

        public bool NotRechargeable {
            get
            {
                return notRechargeable;
            }
        }
    }
}
