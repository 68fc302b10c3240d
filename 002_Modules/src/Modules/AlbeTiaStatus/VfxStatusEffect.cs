using Core.DataTypes;
using Core.Interface;
using Modules.Vfx;
using UnityEngine;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// Shows a visual on the owner when applied, when removed, or for as long as the status lasts.
    /// </summary>
    public class VfxStatusEffect : BaseStatusEffect
    {
        private enum EVfxStatusEffect
        {
            OnApply,
            OnRemove,
            Loop
        }

        [SerializeField]
        private EVfxStatusEffect vfxType;

        [SerializeField]
        [IdFromDatabase(typeof(GenericId))]
        private GenericId vfxId;

        [SerializeField]
        private VfxArguments args;

        private IEntity owner;
        private IVfxModule vfxModule;

        private VfxObject vfx;

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.vfxModule = GameEngine.Module<IVfxModule>();
            this.owner = owner;
            if (this.vfxType == EVfxStatusEffect.OnApply || this.vfxType == EVfxStatusEffect.Loop)
            {
                // OnApply and Loop both spawn here; only Loop keeps the object and removes it on
                // Dispose.
                this.vfx = this.vfxModule.SpawnVfx(owner.Transform, this.vfxId, this.args);
            }
        }

        public override void Dispose()
        {
            if (this.vfxType == EVfxStatusEffect.OnRemove)
            {
                // The removal visual is spawned without being tracked, so it is left to handle
                // itself.
                this.vfxModule.SpawnVfx(this.owner.Transform, this.vfxId, this.args);
            }
            else if (this.vfxType == EVfxStatusEffect.Loop)
            {
                this.vfx.Dispose(false);
            }
        }
    }
}
