/*
 * Effect that puts the status picked from the status database on the effect's source or target,
 * with args.Source as its origin, and waits for that status coroutine to finish.
 */
using System.Collections;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.Effect
{
    public class ApplyStatus : BaseEffect
    {
        [SerializeField]
        private EBaseEffectTarget entity;

        [SerializeField, IdFromDatabase(typeof(StatusDataId))]
        StatusDataId statusDataId;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            var target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;
            if (target != null && !target.IsDead())
            {
                yield return target.ReceiveStatus(statusDataId, args.Source, -1);
            }

            yield return null;
        }
    }
}
