/*
 * Extends the base character with a hero's powers, item powers and tracked monsters, and lets the
 * board, inventory, armory and game phase modules drive it. Base powers are loaded by LoadSpells,
 * which records how many there are in baseSpellCount. Powers added later are appended after them,
 * so one spells list is split into Spells and SecondarySpells by that count. Item powers live in a
 * separate itemSpells list that is synced from the inventory and recharged when a matching item
 * leaves this hero's inventory. A current power, optionally tied to an item, is selected first;
 * the target queries and the range-based square query then read its side, ranges and line-of-sight
 * flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using Core.Interface;
using Modules.AttackSpell;
using Core.DataTypes;
using Modules.Inventory;
using Modules.Board;
using Modules.Traps;
using Modules.AlbeTiaStats;
using Core.Enum;
using Modules.Sound;
using Modules.Vfx;
using I2.Loc;

namespace Modules.Character
{
    public class BaseHero : BaseCharacter, IBaseHero
    {
        /// <summary>
        /// Visual effect spawned by PlayTrapDodgeVfx; when it is null or Invalid, neither the
        /// effect nor the sound plays.
        /// </summary>
        [SerializeField]
        [IdFromDatabase(typeof(GenericId))]
        private GenericId trapDodgeVfxId;
        /// <summary>
        /// Sound played with the dodge effect, only when the effect id is valid as well.
        /// </summary>
        [SerializeField]
        [IdFromDatabase(typeof(SoundId))]
        private SoundId trapDodgeSfxId;

        public delegate void OnSpellAddedEvent(UsableHeroAttackSpell spell);
        public delegate void OnSpellRemovedEvent(AttackSpellId id);

        public event OnSpellAddedEvent OnSpellAdded;
        public event OnSpellRemovedEvent OnSpellRemoved;

        /// <summary>
        /// Stored and read only through LastAttackUsed; nothing in this class sets it.
        /// </summary>
        protected UsableHeroAttackSpell lastAttackUsed;
        public UsableHeroAttackSpell LastAttackUsed
        {
            get { return lastAttackUsed; }
            set { lastAttackUsed = value; }
        }

        /// <summary>
        /// Selected power that GetCurrentSpellTargets and ComputeDefaultPowerTargetSquares read;
        /// those calls throw a NullReferenceException while it is null.
        /// </summary>
        protected UsableHeroAttackSpell currentAttackSpell;
        public UsableHeroAttackSpell CurrentAttackSpell
        {
            get
            {
                return currentAttackSpell;
            }
        }

        /// <summary>
        /// Number of leading entries of spells that are base powers. LoadSpells sets it and
        /// RemoveAttackSpell lowers it; Spells and SecondarySpells split the list at this index.
        /// </summary>
        protected int baseSpellCount = 0;

        /// <summary>
        /// Item tied to the current power; null when a plain power was selected by id.
        /// </summary>
        protected ItemData currentUseItem;
        public ItemData CurrentItemData
        {
            get
            {
                return currentUseItem;
            }
        }

        /// <summary>
        /// Base powers first, then powers from AddAttackSpell; the order matters because
        /// baseSpellCount indexes into it.
        /// </summary>
        protected List<UsableHeroAttackSpell> spells = new List<UsableHeroAttackSpell>();
        /// <summary>
        /// Powers granted by inventory items, kept apart from spells and never counted in
        /// baseSpellCount.
        /// </summary>
        protected List<UsableHeroAttackSpell> itemSpells = new List<UsableHeroAttackSpell>();
        protected List<IEntity> monsters = new List<IEntity>();

        /// <summary>
        /// Clears any selected item. When the id is not among spells, the current power becomes
        /// null and the method returns false.
        /// </summary>
        public bool SetCurrentAttackSpell(AttackSpellId spellId)
        {
            var attSpell = GetUsableAttackSpellById(spellId);
            currentAttackSpell = attSpell;
            currentUseItem = null;

            return (attSpell != null);
        }

        /// <summary>
        /// Looks only in itemSpells. The item is stored even when no matching power is found, in
        /// which case the current power is null and false is returned.
        /// </summary>
        public bool SetCurrentItemAttackSpell(AttackSpellId spellId, ItemData itemData)
        {
            UsableHeroAttackSpell attSpell = GetUsableItemAttackSpellById(spellId);

            currentAttackSpell = attSpell;
            currentUseItem = itemData;

            return (attSpell != null);
        }

        public void SetCurrentAttackSpell(UsableHeroAttackSpell attackSpell, ItemData itemData)
        {
            currentAttackSpell = attackSpell;
            currentUseItem = itemData;
        }

        public UsableHeroAttackSpell GetUsableAttackSpellById(AttackSpellId spellId)
        {
            // Matches on the wrapper's Id and returns the first hit, or null.
            return spells.FirstOrDefault(s => s.Id == spellId);
        }

        public UsableHeroAttackSpell GetUsableItemAttackSpellById(AttackSpellId spellId)
        {
            return itemSpells.FirstOrDefault(s => s.Id == spellId);
        }

        /// <summary>
        /// Only base powers (Spells) are checked; secondary and item powers are never recharged
        /// here. Each unavailable entry with the id gains one charge, and true means at least one
        /// was recharged.
        /// </summary>
        public bool RechargePower(AttackSpellId id)
        {
            bool refund = false;
            foreach (var spell in Spells)
            {
                if(!spell.Available && spell.Id == id)
                {
                    spell.AddCharge();
                    refund = true;
                }
            }
            return refund;
        }

        /// <summary>
        /// Collects refundable powers of the given type from base powers and then item powers;
        /// secondary powers are left out.
        /// </summary>
        public List<UsableHeroAttackSpell> GetRechargeablePowers(EPowerType type)
        {
            List<UsableHeroAttackSpell> returnList = new List<UsableHeroAttackSpell>();

            foreach(var spell in Spells)
            {
                if(spell.CanBeRefund && spell.PowerType == type)
                {
                    returnList.Add(spell);
                }
            }
            foreach(var spell in itemSpells)
            {
                if(spell.CanBeRefund && spell.PowerType == type)
                {
                    returnList.Add(spell);
                }
            }

            return returnList;
        }

        #region Properties
        #region IBaseHero implementation

        /// <summary>
        /// Each read wraps the live monsters list, so later adds and removes show through an
        /// instance already handed out.
        /// </summary>
        public ReadOnlyCollection<IEntity> Monsters
		{
			get
			{
				return new ReadOnlyCollection<IEntity>(monsters);
			}
		}
		#endregion
        #region IBaseHero implementation

        public ReadOnlyCollection<UsableHeroAttackSpell> Spells
		{
			get
			{
				// Base powers occupy the first baseSpellCount entries of spells; powers added
				// later by AddAttackSpell sit after them. Throws if baseSpellCount exceeds
				// spells.Count.
				return new ReadOnlyCollection<UsableHeroAttackSpell>(spells.GetRange(0, baseSpellCount));
			}
		}
		#endregion
        #region IBaseHero implementation
        /// <summary>
        /// Entries from baseSpellCount to the end, i.e. powers added after loading. With 5 entries
        /// and a count of 3, this holds indexes 3 and 4.
        /// </summary>
        public ReadOnlyCollection<UsableHeroAttackSpell> SecondarySpells
		{
			get
			{
				return new ReadOnlyCollection<UsableHeroAttackSpell>(spells.GetRange(baseSpellCount, spells.Count - baseSpellCount));
			}
		}
		#endregion
        #endregion

        public override IEnumerator OnPostActivationStart()
		{
			// The half-life hint check runs only after the base activation routine has finished.
			yield return base.OnPostActivationStart();
            CheckForHalfLifeHint();
		}

		/// <summary>
		/// Null and duplicate entities are ignored. Any index other than -1 goes to List.Insert,
		/// which throws unless it lies between 0 and the current count.
		/// </summary>
		public void AddMonster(IEntity monsterEntity, int index = -1)
		{
			if (monsterEntity != null && !monsters.Contains(monsterEntity))
			{
				if (index != -1)
				{
					monsters.Insert(index, monsterEntity);
				}
				else
				{
					monsters.Add(monsterEntity);
				}
			}
		}

		public void AddMonsters(List<IEntity> monstersEntity, int index = -1)
		{
			if (monstersEntity != null)
			{
				// Walking backwards keeps the input order when an index is given: for [A, B] at
				// index 0, B is inserted first and then A in front of it, giving A, B. With index
				// -1 the entries are appended in reverse, giving B, A.
				for (int i = monstersEntity.Count - 1; i >= 0; i--)
				{
					IEntity monster = monstersEntity[i];
					AddMonster(monster, index);
				}
			}
		}

        /// <summary>
        /// Returns false for a null item. A cost of zero or less skips the payment check. An item
        /// whose power is not yet in itemSpells counts as available, so only the cost decides.
        /// </summary>
        public bool CanUseItem(ItemData itemData)
        {
            if (itemData == null)
            {
                return false;
            }

            AttackSpellCost cost = itemData.Cost;
            bool hasEnoughPowerForCost = (cost.CostQuantity <= 0 || BaseAttackSpell.CanPayCost(cost));

            bool spellAvailable = true;
            UsableHeroAttackSpell spell = itemSpells.FirstOrDefault(x => x.Id == itemData.AttackSpellId);
            if(spell != null)
            {
                spellAvailable = spell.Available;
            }

            return hasEnoughPowerForCost && spellAvailable;
        }

        /// <summary>
        /// Entities not in the list are ignored.
        /// </summary>
        public void RemoveMonster(IEntity monsterEntity)
		{
			if (monsters.Contains(monsterEntity))
			{
				monsters.Remove(monsterEntity);
			}
		}

		public void RemoveAllMonsters()
		{
			if(monsters != null)
			{
				monsters.Clear();
			}
		}

        public List<IEntity> GetCurrentSpellTargets(bool useLineOfSight)
        {
            return GetCurrentSpellTargets_internal(useLineOfSight);
        }

        /// <summary>
        /// Uses the current power's own line-of-sight setting.
        /// </summary>
        public List<IEntity> GetCurrentSpellTargets()
        {
            return GetCurrentSpellTargets_internal(this.currentAttackSpell.UseLos);
        }

        /// <summary>
        /// Asks the board for targets around the hero's square with zero movement, so only targets
        /// reachable from where the hero stands are returned. Each entity appears at most once, and
        /// entities that are not live BaseCharacters are dropped. A power with its own range logic
        /// gets this list to filter or replace.
        /// </summary>
        public List<IEntity> GetCurrentSpellTargets_internal(bool useLoS)
        {
            List<IEntity> targets = new List<IEntity>();

            var boardModule = GameEngine.Module<IBoardModule>();
            SquareId centerSquareId = boardModule.GetSquareIdFromEntity(this);

            var tv = new TargetValidation(currentAttackSpell.TargetSide);

            var targetArgs = new PathfindingTargetArgs
            {
                moveRange = new PathfindingRange(0),
                origin = centerSquareId,
                source = this,
                useLos = useLoS,
                targetMinRange = currentAttackSpell.MinRange,
                targetMaxRange = currentAttackSpell.MaxRange
            };

            targetArgs.targetValidations = new List<TargetValidation>()
            {
                tv
            };

            List<PathfindingTarget> squareTargets = boardModule.GetTargets(targetArgs, true, currentAttackSpell.ExcludeSelf);

            for (int i = 0; i < squareTargets.Count; i++)
            {
                var target = squareTargets[i];
                BaseCharacter character = target.Entity as BaseCharacter;
                if (character != null && !character.IsDead() && !targets.Contains(character))
                {
                    targets.Add(character);
                }
            }

            if (currentAttackSpell.HasCustomComputeRange)
            {
                return currentAttackSpell.AttackSpell.GetAvailableTargets(this, targets);
            }

            return targets;
        }

        /// <summary>
        /// Returns squares, not entities, between the current power's minimum and maximum range
        /// around the hero; the current power must be set.
        /// </summary>
        public List<SquareId> ComputeDefaultPowerTargetSquares()
        {
            var boardModule = GameEngine.Module<IBoardModule>();
            SquareId centerSquareId = boardModule.GetSquareIdFromEntity(this);

            return boardModule.GetSquaresInRange(this, centerSquareId, true, currentAttackSpell.MinRange, currentAttackSpell.MaxRange, excludeSelf: currentAttackSpell.ExcludeSelf);
        }

        /// <summary>
        /// Same filtering as GetCurrentSpellTargets_internal but for any given power, and useLos is
        /// left at the default of PathfindingTargetArgs instead of read from the power.
        /// </summary>
        public List<IEntity> GetCurrentSpellTargets(UsableHeroAttackSpell attackSpell)
        {
            List<IEntity> targets = new List<IEntity>();

            var boardModule = GameEngine.Module<IBoardModule>();
            SquareId centerSquareId = boardModule.GetSquareIdFromEntity(this);

            var tv = new TargetValidation(attackSpell.TargetSide);
            var targetArgs = new PathfindingTargetArgs
            {
                moveRange = new PathfindingRange(0),
                origin = centerSquareId,
                source = this,
                targetMinRange = attackSpell.MinRange,
                targetMaxRange = attackSpell.MaxRange
            };

            targetArgs.targetValidations = new List<TargetValidation>()
            {
                tv
            };

            List<PathfindingTarget> squareTargets = boardModule.GetTargets(targetArgs, true, attackSpell.ExcludeSelf);

            for (int i = 0; i < squareTargets.Count; i++)
            {
                var target = squareTargets[i];
                BaseCharacter character = target.Entity as BaseCharacter;
                if (character != null && !character.IsDead() && !targets.Contains(character))
                {
                    targets.Add(character);
                }
            }

            if (attackSpell.HasCustomComputeRange)
            {
                return attackSpell.AttackSpell.GetAvailableTargets(this, targets);
            }

            return targets;
        }

        /// <summary>
        /// Adds the hero's per-type attack bonus stat on top of the base modifier; types other than
        /// these three get the base value only.
        /// </summary>
        public override int GetAttackModifier(EPowerType powerType)
        {
            int modifier = base.GetAttackModifier(powerType);
            switch (powerType)
            {
                case EPowerType.AtWill: return modifier + GetStat(EStat.AttackBonusAtWill);
                case EPowerType.Utility: return modifier + GetStat(EStat.AttackBonusUtility);
                case EPowerType.Daily: return modifier + GetStat(EStat.AttackBonusDaily);
                default: return modifier;
            }
        }

        /// <summary>
        /// Same pattern as GetAttackModifier, using the per-type damage bonus stats.
        /// </summary>
        public override int GetDamageModifier(EPowerType powerType)
        {
            int modifier = base.GetDamageModifier(powerType);
            switch (powerType)
            {
                case EPowerType.AtWill: return modifier + GetStat(EStat.DamageBonusAtWill);
                case EPowerType.Utility: return modifier + GetStat(EStat.DamageBonusUtility);
                case EPowerType.Daily: return modifier + GetStat(EStat.DamageBonusDaily);
                default: return modifier;
            }
        }

        public bool CanUseSpell(AttackSpellId id)
        {
            // Searches base and secondary powers, not item powers, matching on the inner spell's
            // id. A missing power yields false.
            UsableHeroAttackSpell attackSpell = spells.FirstOrDefault(s => s.AttackSpell.Id == id);

            // Check if attackSpell is available
            return attackSpell != null ? attackSpell.Available && !attackSpell.IsPassive && attackSpell.AttackSpell.CanPayCost() : false;
        }

        /// <summary>
        /// Coroutine; an id already present returns at once, so repeated calls never add
        /// duplicates.
        /// </summary>
        public IEnumerator AddItemAttackSpell(AttackSpellId id)
        {
            if(itemSpells.Find(x => x.AttackSpell.Id == id) != null)
            {
                yield break;
            }

            var dbHolder = GameEngine.Module<IDatabasesHolder>();
            var request = dbHolder.GetAttackSpellRequest(id);

            // Waits for the database request to finish before the power is built from it.
            yield return request;

            var uAttackSpell = new UsableHeroAttackSpell(request);
            uAttackSpell.Init(this);
            itemSpells.Add(uAttackSpell);
        }

        /// <summary>
        /// Coroutine that makes itemSpells match the power ids reported by the inventory for this
        /// hero.
        /// </summary>
        public IEnumerator UpdateItemAttackSpell()
        {
            var inventoryModule = GameEngine.Module<IInventoryModule>();
            var inventoryItemSpells = inventoryModule.GetItemSpellsForHero(HeroUtil.GetHero(Id));
            var toRemove = new List<UsableHeroAttackSpell>();

            // Delete spells that are not on the list anymore
            foreach(var itemSpell in itemSpells)
            {
                if(!inventoryItemSpells.Contains(itemSpell.Id))
                {
                    toRemove.Add(itemSpell);
                }
            }

            foreach(var item in toRemove)
            {
                RemoveItemAttackSpell(item.Id);
            }

            // Ids already held are skipped inside AddItemAttackSpell, so only new powers are
            // loaded and existing ones keep their state.
            foreach (var spell in inventoryItemSpells)
            {
                yield return AddItemAttackSpell(spell);
            }
        }

        /// <summary>
        /// Disposes and removes the first matching item power; unlike RemoveAttackSpell it raises
        /// no event.
        /// </summary>
        public void RemoveItemAttackSpell(AttackSpellId id)
        {
            var spell = itemSpells.FirstOrDefault(s => s.AttackSpell.Id == id);
            if (spell != null)
            {
                spell.Dispose();
                itemSpells.Remove(spell);
            }
        }

        /// <summary>
        /// Coroutine; the new power is appended after the base powers, so it lands in
        /// SecondarySpells. Subscribers to OnSpellAdded are told only after it is in the list.
        /// </summary>
        public IEnumerator AddAttackSpell(AttackSpellId id)
        {
            var dbHolder = GameEngine.Module<IDatabasesHolder>();
            var request = dbHolder.GetAttackSpellRequest(id);

            yield return request;

            var uAttackSpell = new UsableHeroAttackSpell(request);
            uAttackSpell.Init(this);
            spells.Add(uAttackSpell);

            if (OnSpellAdded != null)
            {
                OnSpellAdded(uAttackSpell);
            }
        }

        public void RemoveAttackSpell(AttackSpellId id)
        {
            // Removing a base power also lowers baseSpellCount, so the split between Spells and
            // SecondarySpells holds.
            var spell = spells.FirstOrDefault(s => s.AttackSpell.Id == id);
            if (spell != null)
            {
                if (spells.IndexOf(spell) < baseSpellCount)
                {
                    baseSpellCount--;
                }
                spell.Dispose();
                spells.Remove(spell);

                if(OnSpellRemoved != null)
                {
                    OnSpellRemoved(id);
                }
            }
        }

        /// <summary>
        /// Coroutine that loads each id in order and appends it. The count is taken from the
        /// argument, so the split relies on these being the first entries of spells.
        /// </summary>
        public IEnumerator LoadSpells(ReadOnlyCollection<AttackSpellId> attackSpells)
        {
            var dbHolder = GameEngine.Module<IDatabasesHolder>();

            foreach (var attackSpellId in attackSpells)
            {
                var request = dbHolder.GetAttackSpellRequest(attackSpellId);
                yield return request;
                #region ANALYTICS

                AnalyticsManager.PowerEquipped(request.attackSpell.PowerType, request.attackSpell.Id.ToString());

                #endregion
                
                var uAttackSpell = new UsableHeroAttackSpell(request);
                uAttackSpell.Init(this);
                spells.Add(uAttackSpell);
            }

            // Set only after every request has completed.
            baseSpellCount = attackSpells.Count;
        }

        /// <summary>
        /// Coroutine that also subscribes to the inventory's item-removed event; Dispose
        /// unsubscribes it.
        /// </summary>
        public IEnumerator LoadItemSpells(ReadOnlyCollection<AttackSpellId> attackSpells)
        {
            var inventoryModule = GameEngine.Module<IInventoryModule>();
            inventoryModule.OnItemRemoved += OnItemRemovedFromInventory;

            var dbHolder = GameEngine.Module<IDatabasesHolder>();

            foreach (var attackSpellId in attackSpells)
            {
                var request = dbHolder.GetAttackSpellRequest(attackSpellId);
                yield return request;

                var uAttackSpell = new UsableHeroAttackSpell(request);
                uAttackSpell.Init(this);
                itemSpells.Add(uAttackSpell);
            }
        }

        /// <summary>
        /// Reacts only to this hero's inventory. It shows the item's localized name when asked to,
        /// then gives one charge back to the item's power if that power is held and refundable.
        /// </summary>
        void OnItemRemovedFromInventory(InventoryId inventoryId, ItemData itemData, bool displayFloatingText)
        {
            if(inventoryId == this.inventoryId && displayFloatingText)
            {
                ShowFloatingText(LocalizationManager.GetTermTranslation(itemData.NameLocId), FloatingTextItem.FloatingTextType.ItemUsed);
            }

            if(inventoryId == this.inventoryId && itemData.AttackSpellId.IsValid)
            {
                var spell = itemSpells.FirstOrDefault(x => x.AttackSpell.Id == itemData.AttackSpellId);
                if(spell != null && spell.CanBeRefund)
                {
                    spell.AddCharge();
                }
            }
        }

        /// <summary>
        /// Unregisters from the armory and the inventory event, then disposes every power before
        /// clearing both lists and handing off to the base class.
        /// </summary>
        public override void Dispose()
        {
            var armoryModule = GameEngine.Module<IArmoryModule>();
            armoryModule.UnregisterHeroEntity(HeroUtil.GetHero(Id), this);

            var inventoryModule = GameEngine.Module<IInventoryModule>();
            inventoryModule.OnItemRemoved -= OnItemRemovedFromInventory;

            monsters.Clear();

            for (int i = 0; i < spells.Count; i++)
            {
                spells[i].Dispose();
            }

            for (int i = 0; i < itemSpells.Count; i++)
            {
                itemSpells[i].Dispose();
            }

            spells.Clear();
            itemSpells.Clear();
            base.Dispose();
        }

        public override void Die(IEntity source)
        {
            // The game phase module is told of the hero's death before the base death logic runs.
            GameEngine.Module<IGamePhasesModule>().OnHeroDied();
            base.Die(source);
        }

        /// <summary>
        /// Heals by (max HP / SurgeValue + SurgeBonus) × SurgeMultiplier/100 with integer division
        /// first. Max 45, value 4, bonus 2 and multiplier 120 give (11 + 2) × 1.2 = 15.6, rounded
        /// to 16. A SurgeValue of zero throws a DivideByZeroException.
        /// </summary>
        public void UseHealingSurge()
        {
            int surgeValue = GetStat(EStat.SurgeValue);
            int surgeBonus = GetStat(EStat.SurgeBonus);
            float surgeMultiplier = GetStat(EStat.SurgeMultiplier) / 100f;

            int maxHitPoints = this.stats.GetStatInfo(EStat.HitPoints).max;
            int healAmount = Mathf.RoundToInt((maxHitPoints / surgeValue + surgeBonus) * surgeMultiplier);

            this.stats.AddToStatValue(EStat.HitPoints, healAmount);
        }
        
        #region MonoBehaviour methods

        protected override void Awake()
		{
            // An object already marked destroyed by OnDestroy skips all setup.
            if (isDestroyed)
            {
                return;
            }

			base.Awake();

            // When HeroUtil.GetHero returns 0, the hero is not registered with the armory and gets
            // no inventory id, so inventory events never match it.
            var heroEnum = HeroUtil.GetHero(Id);
            if (heroEnum != 0)
            {
                var armoryModule = GameEngine.Module<IArmoryModule>();
                armoryModule.RegisterHeroEntityAndAddStatModifier(HeroUtil.GetHero(Id), this);

                var inventoryModule = GameEngine.Module<IInventoryModule>();
                this.inventoryId = inventoryModule.GetHeroInventoryId(heroEnum);
            }

            // Hands DodgeTrapConfirmation to MoveFilter as its dodgeConfirmation callback.
            MoveFilter.dodgeConfirmation = DodgeTrapConfirmation;
        }

        protected override void OnDestroy()
        {
            // Set first so a later Awake on this object returns early.
            isDestroyed = true;
            var armoryModule = GameEngine.Module<IArmoryModule>();
            if (armoryModule != null)
            {
                armoryModule.UnregisterHeroEntity(HeroUtil.GetHero(Id), this);
            }
			base.OnDestroy();
        }
        #endregion

        /// <summary>
        /// The first trap found on the square decides: an armed one returns true. Later traps are
        /// not looked at, and a square without traps returns false.
        /// </summary>
        private bool DodgeTrapConfirmation(ReadOnlyCollection<IEntity> entitiesOnSquare)
        {
            foreach (var entity in entitiesOnSquare)
            {
                if (entity is TrapEntity)
                {
                    return ((TrapEntity)entity).Armed;
                }
            }

            return false;
        }

        #region Spell Crafting
        /// <summary>
        /// Scans base and secondary powers only; item powers are never returned. With onlyAvailable
        /// false, used-up powers are included.
        /// </summary>
        public List<UsableHeroAttackSpell> GetSpellWithEffect(Type effecType, bool onlyAvailable)
        {
            List<UsableHeroAttackSpell> spellWithEffects = new List<UsableHeroAttackSpell>();

            foreach (var spell in spells)
            {
                if (spell.AttackSpell.HasEffect(effecType))
                {
                    if (!onlyAvailable || spell.Available)
                    {
                        spellWithEffects.Add(spell);
                    }
                }
            }

            return spellWithEffects;
        }
        #endregion

        public void PlayTrapDodgeVfx()
        {
            if (trapDodgeVfxId == null || trapDodgeVfxId == GenericId.Invalid)
            {
                return;
            }
            
            GameEngine.Module<IVfxModule>().SpawnVfx(Position, trapDodgeVfxId);

            if(trapDodgeSfxId != null && trapDodgeSfxId.IsValid)
            {
                GameEngine.Module<ISoundModule>().PlaySound(trapDodgeSfxId);
            }
        }

        public override void ReceiveDamage(int damage, DiceRoller.DiceRollResult rollResult, IEntity source, EAttackTags attackTags)
        {
            base.ReceiveDamage(damage, rollResult, source, attackTags);
            CheckForHalfLifeHint();
        }

        /// <summary>
        /// Shows the healing potion tooltip only during this hero's own turn while HP is below half
        /// of max. Integer halving means a max of 41 gives 20, so 19 HP or less triggers it.
        /// </summary>
        void CheckForHalfLifeHint()
        {
            var hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
            var hpStat = this.stats.GetStatInfo(EStat.HitPoints);
            if(hudScreen != null && IsHeroTurn() && hpStat.max / 2 > hpStat.value)
            {
                hudScreen.DisplayHealingPotionTutorialTooltip();
            }
        }

        /// <summary>
        /// True only when the game is in the hero phase and this instance is the phase's current
        /// hero.
        /// </summary>
        bool IsHeroTurn()
        {
            var gphaseModule = GameEngine.Module<IGamePhasesModule>();

            return (gphaseModule.CurrentPhase is Modules.GamePhases.HeroPhase) && gphaseModule.CurrentHero == this;
        }

        /// <summary>
        /// True as soon as any power or item power is both available and payable; base and
        /// secondary powers are checked before item powers.
        /// </summary>
        public bool HasAvailablePowerOrItemToUse()
        {
            foreach (var attackSpell in spells)
            {
                if (attackSpell.Available && attackSpell.AttackSpell.CanPayCost())
                {
                    return true;
                }
            }

            foreach (var attackSpell in itemSpells)
            {
                if (attackSpell.Available && attackSpell.AttackSpell.CanPayCost())
                {
                    return true;
                }
            }

            return false;
        }

        private bool isDestroyed = false;

        public bool IsDestroyed
        {
            get { return isDestroyed; }
        }
    }
}
