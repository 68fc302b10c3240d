/*
 * Removes stackCount stacks, one by default, of a configured status from the source or the target
 * chosen by the serialized setting, then ends at once without waiting a frame.
 */
using Core.DataTypes;
using Core.Interface;
using Modules.AlbeTiaStatus;
using System.Collections;
using UnityEngine;

namespace Modules.Effect
{
    public class RemoveStatusStack : BaseEffect
    {
        [SerializeField] [IdFromDatabase(typeof(StatusDataId))]
        StatusDataId statusId;
        [SerializeField] EBaseEffectTarget entity;
        [SerializeField] int stackCount = 1;

        #region Base Effect
        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            IEntity target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;
            target.RemoveStatusStack(statusId, stackCount);
            yield break;
        }
        #endregion
    }
}
