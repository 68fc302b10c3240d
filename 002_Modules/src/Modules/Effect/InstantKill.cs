/*
 * Kills either the source or the target at once, crediting the source as the killer.
 */
namespace Modules.Effect
{
    using Core.Enum;
    using Core.Interface;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Instantly kills the source or the target
    /// </summary>
    /// <seealso cref="Modules.Effect.BaseEffect" />
    public class InstantKill : BaseEffect
    {
        [SerializeField]
        private EBaseEffectTarget entity;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            // Any value other than Source picks the target.
            IEntity target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;

            if(target != null && !target.IsDead())
            {
                // The source is passed as the killer even when the source is the one dying.
                target.Die(args.Source);
            }

            yield return null;
        }
    }
}
