/*
 * Fires an animator trigger on either the source or the target of the effect, picked by the
 * serialized setting, and skips entities that are null or dead; it always finishes after one
 * frame.
 */
using System.Collections;
using Core.Interface;
using Modules.Character;
using UnityEngine;

namespace Modules.Effect
{
    public class PlayAnimationOnEntity : BaseEffect
    {
        #region Fields
        [SerializeField] EBaseEffectTarget entity;
        [SerializeField] string animationTrigger;
        #endregion

        #region Base Effect
        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            IEntity animated = entity == EBaseEffectTarget.Source ? args.Source : args.Target;
            if (animated != null && !animated.IsDead ()) {
                animated.SetAnimatorTrigger(animationTrigger);
            }                                    
            yield return null;
        }
        #endregion
    }
}
