/*
 * Turns the source to face the chosen entity's position when instantLook is set; otherwise does
 * nothing.
 */
namespace Modules.Effect
{
    using Core.Enum;
    using Core.Interface;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Make entity look at specified entity
    /// </summary>
    /// <seealso cref="Modules.Effect.BaseEffect" />
    public class LookAtEntity : BaseEffect
    {
        [SerializeField]
        private EBaseEffectTarget entity;

        [SerializeField]
        private bool instantLook = true;

        public LookAtEntity() { }

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            var target = this.entity == EBaseEffectTarget.Source ? args.Source : args.Target;

            if (this.instantLook)
            {
                // The one turning is always the source, so choosing Source makes it face its own
                // position.
                args.Source.SetLookAtTarget(target.Position);
            }

            yield return null;
        }
    }
}
