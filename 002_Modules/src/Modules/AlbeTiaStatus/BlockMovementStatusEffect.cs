/*
 * Pins the owner in place by subscribing to its OnMoveRequest and answering false to every
 * request. Each refusal can be reported through the static OnMovementBlocked, with the status
 * title and the owner.
 */
using System;
using Core;
using Core.DataTypes;
using Core.Interface;
using I2.Loc;
using UnityEngine;


namespace Modules.AlbeTiaStatus
{
    /// <summary>
    ///     <para>Refuses every move request of the owner.</para>
    /// </summary>
    public class BlockMovementStatusEffect : BaseStatusEffect
    {
        IEntity owner;
        ICompositeStatus status;

        public static Action<string,IEntity> OnMovementBlocked = (a,b) => {};
        public BlockMovementStatusEffect()
        {
        }

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.owner = owner;
            this.status = status;
            owner.OnMoveRequest += BlockMovement;
        }

        /// <summary>
        /// Always refuses; displayLog only decides whether the refusal is reported.
        /// </summary>
        private bool BlockMovement(bool displayLog)
        {
            if(displayLog && OnMovementBlocked != null){
                string name = string.Empty;
                // The title stays empty when the status or its Data is null, so listeners always
                // get a string.
                if((BaseStatus)status != null && ((BaseStatus)status).Data != null){
                    name = ((BaseStatus)status).Data.TitleId;
                }
                OnMovementBlocked(name, owner);
            }
            return false;
        }

        public override void Dispose()
        {
            owner.OnMoveRequest -= BlockMovement;
        }
    }
}
