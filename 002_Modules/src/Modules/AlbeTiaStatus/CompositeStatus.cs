using System;
using System.Collections;
using Core.DataTypes;
using Core.Interface;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// A status made of the BaseStatusEffect components found on its prefab: each effect is set up
    /// with this status, hears the owner's activations, and is disposed with it. The status is
    /// removed once its stack falls to zero or below.
    /// </summary>
    public class CompositeStatus : BaseStatus, ICompositeStatus
    {
        /// <summary>
        /// Which entity an effect reads its bonus from: the owner of the status or the entity that
        /// applied it.
        /// </summary>
        public enum EEffectSource
        {
            Owner,
            StatusCaster
        }

        private BaseStatusEffect[] effects;

        public IEntity Source { get { return source; } }

        public override void Init(IStatusRequest request, StatusId id, IEntity owner, IEntity source, Action<StatusId> onRemove)
        {
            base.Init(request, id, owner, source, onRemove);

            effects = GetComponentsInChildren<BaseStatusEffect>();
            foreach (var effect in effects)
            {
                effect.Init(id, owner, this);
            }
        }

        public override IEnumerator OnOwnerActivation()
        {
            foreach (var effect in effects)
            {
                yield return effect.OnOwnerActivation();
            }
        }

        public override IEnumerator OnOwnerPostActivation()
        {
            foreach (var effect in effects)
            {
                yield return effect.OnOwnerPostActivation();
            }
        }

        public void ModifyStack(int count)
        {
            AddStack(count);
            if (stack <= 0)
            {
                Remove();
            }
        }

        public void ModifyDuration(int count)
        {
            AddDuration(count);
        }

        public override void Dispose()
        {
            foreach (var effect in effects)
            {
                effect.Dispose();
            }
            base.Dispose();
        }
    }
}
