/*
 * Character that only sets up its stats and the difficulty modifiers; it overrides the base
 * methods so that it has no visual, never dies, takes no damage or healing, and ignores statuses.
 * Every status query answers as if no status were present: a duration of 0, no dispellable
 * statuses and HasStatus false.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AlbeTiaStatus;
using Modules.AlbeTiaStats;
using Modules.Vfx;
using UnityEngine;

namespace Modules.Character
{
    public class FakeEntity : BaseCharacter
    {
        /// <summary>
        /// Replaces the base Awake without calling it, so only the stats component is fetched and
        /// initialised before difficulty modifiers are applied; an IStatsSystem must be on the same
        /// object.
        /// </summary>
        protected override void Awake()
        {
            stats = GetComponent<IStatsSystem>();
            stats.Init();
            ApplyModifiersFromDifficulty();
        }

        /// <summary>
        /// Left empty so the base per-frame update does not run.
        /// </summary>
        protected override void Update()
        {

        }



        public override void ReceiveDamage(int damage, DiceRoller.DiceRollResult rollResult, IEntity source, EAttackTags attackTags)
        {

        }

        public override void RestorHealth(int restored, IEntity source)
        {

        }

        public override void Die(IEntity source)
        {

        }

        /// <summary>
        /// Always reports alive, matching Die doing nothing.
        /// </summary>
        public override bool IsDead()
        {
            return false;
        }


        public override IEnumerator AddVisual()
        {
            yield break;
        }

        public override IEnumerator OnActivationStart()
        {
            yield break;
        }

        public override IEnumerator OnActivationEnd()
        {
            yield break;
        }

        public override void RemoveVisual()
        {
            
        }

        public override IEnumerator ReceiveStatus(StatusDataId statusId, IEntity source, int overrideDuration = -1)
        {
            yield break;
        }

        public override void RemoveStatus(StatusDataId statusDataId)
        {

        }

        public override void RemoveStatus(StatusId statusId)
        {
        }

        public override void RemoveStatusStack(StatusDataId id, int stackCount)
        {
        }

        public override int GetStatusRemainingDuration(StatusDataId statusDataId)
        {
            return 0;
        }

        public override ReadOnlyCollection<StatusInfo> GetDispellableStatus()
        {
            return new ReadOnlyCollection<StatusInfo>(new List<StatusInfo>(0));
        }

        public override bool HasStatus(StatusDataId statusDataId)
        {
            return false;
        }

        protected override void OnStatusModified(bool added, StatusInfo info)
        {

        }
    }
}
