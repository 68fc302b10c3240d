/*
 * Whenever a spell used by the owner misses, removes one configured item from the owner's
 * inventory, consumes a stack and raises the static OnItemDestroyStatusEffect with the owner and
 * the status title. Init hooks OnAfterSpellUsed, and Dispose unhooks it.
 */
using System;
using Core;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using Modules.AttackSpell;
using Core.Enum;
using Modules.Character;
using Modules.Inventory;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    ///     <para> destroy an item on attack miss</para>
    /// </summary>
    public class DestroyItemOnAttackMissStatusEffect : BaseStatusEffect
    {
        [SerializeField, IdFromDatabase(typeof(ItemId))]
        ItemId itemToDestroyAfterUse;
        IEntity owner;
        ICompositeStatus status;
        public static Action<IEntity, string> OnItemDestroyStatusEffect = (a, b) => { };

        public DestroyItemOnAttackMissStatusEffect()
        {
        }

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.status = status;
            this.owner = owner;
            owner.OnAfterSpellUsed += OnAfterSpellUsed;
        }

        private void OnAfterSpellUsed(AttackSpell.AttackSpell attackSpell, EHitResult result)
        {
            // Any result other than Miss is ignored. The owner is cast to BaseHero for its
            // inventory, so this effect expects a hero owner.
            if (result == EHitResult.Miss)
            {
                // The status must be a BaseStatus with Data set, because both the cast and the
                // TitleId access assume it.
                var itemName = ((BaseStatus)status).Data.TitleId;
                var inventoryModule = GameEngine.Module<IInventoryModule>();
                inventoryModule.RemoveItemFromInventory(itemToDestroyAfterUse, ((BaseHero)owner).InventoryId, 1, true);

                status.ModifyStack(-1);

                if (OnItemDestroyStatusEffect != null)
                {
                    OnItemDestroyStatusEffect(owner, itemName);
                }
            }
        }

        public override void Dispose()
        {
            owner.OnAfterSpellUsed -= OnAfterSpellUsed;
        }
    }
}
