using Core.DataTypes;
using Modules.Vfx;
using System.Collections.Generic;
using UnityEngine;
using Modules.Character;
using static DiceRoller;
using Core.Enum;
using Core.Interface;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// Steps through a list of visuals on the owner, moving to the next one each time a matching
    /// hit lands.
    /// </summary>
    public class FireShieldVfxStatusEffect : BaseStatusEffect
    {

        [SerializeField]
        private List<GenericId> fireShieldEffectId;

        [SerializeField]
        private VfxArguments args;

        [SerializeField]
        [BitMask(typeof(EAttackTags))]
        private EAttackTags attackTagsToMatch;

        private IEntity owner;
        private IVfxModule vfxModule;

        private VfxObject vfx;

        private int vfxIndex = 0;

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.owner = owner;
            this.vfxModule = GameEngine.Module<IVfxModule>();

            if (owner is BaseCharacter)
            {
                ((BaseCharacter)owner).OnDamageReceived += this.OnDamageReceived;
            }

            // The list must have at least one entry, since the first is spawned here.
            this.vfx = this.vfxModule.SpawnVfx(owner.Transform, this.fireShieldEffectId[this.vfxIndex], this.args);
        }

        public void OnDamageReceived(DiceRollResult result, int damage, IEntity source, EAttackTags attackTags)
        {
            // All required tags must be on the attack for the visual to advance.
            if ((attackTagsToMatch & attackTags) != attackTagsToMatch) { return; }

            if (this.vfx != null)
            {
                this.vfx.Dispose(true);
            }

            // After the last entry the old visual is removed and nothing new appears; later hits
            // only keep raising the index.
            this.vfxIndex++;
            if (this.vfxIndex >= this.fireShieldEffectId.Count) { return; }
            this.vfx = this.vfxModule.SpawnVfx(this.owner.Transform, this.fireShieldEffectId[this.vfxIndex], this.args);

        }

        /// <summary>
        /// Removes whichever visual is still showing and unsubscribes.
        /// </summary>
        public override void Dispose()
        {
            if (this.vfx != null)
            {
                this.vfx.Dispose(true);
            }

            if (this.owner is BaseCharacter)
            {
                ((BaseCharacter)this.owner).OnDamageReceived -= this.OnDamageReceived;
            }
        }
    }
}
