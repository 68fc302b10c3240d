/*
 * Contract for any board entity: identity and team, how it blocks sight and movement, its
 * position, dice, movement and range pathfinding settings, events around moving and spell use,
 * visuals and animation, status, stats, health, and pointer interaction. Several members return
 * IEnumerator or Func<IEnumerator>, so the caller drives them as coroutines. Every stat, status
 * and power query is keyed by an enum or id type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Modules.AttackSpell;
using Modules.Board;
using Modules.Entity;
using Modules.AlbeTiaStats;
using Modules.AlbeTiaStatus;
using UnityEngine;

namespace Core.Interface
{
    public interface IEntity
    {
        EntityId Id { get; }
        TeamId TeamId { get; }
        EEntityType Type { get; }
        /// <summary>
        /// Both blocking properties are EEntitySide values rather than booleans.
        /// </summary>
        EEntitySide BlockLineOfSight { get; }
        EEntitySide BlockMovement { get; }
        /// <summary>
        /// This is the only settable flag here, so callers can switch at runtime whether the entity
        /// occupies its square.
        /// </summary>
        bool OccupySquare { get; set; }
        int Size { get; }
        Vector3 Position { get; set; }
        Transform Transform { get; }
        DiceRoller Dice { get; }
        
        /// <summary>
        /// Speed is expressed as a PathfindingRange, the same type the board's movement queries
        /// take.
        /// </summary>
        PathfindingRange Speed { get; }
        PathfindingFilter MoveFilter { get; }
        
        PathfindingFilter RangeFilter { get; }
        
        bool IsDisposed { get; }
        
        event BaseEntity.OnSkipTurnRequestEvent OnSkipTurnRequest;
       
        event BaseEntity.OnMoveRequestEvent OnMoveRequest;
 
        event BaseEntity.OnAfterSpellUsedEvent OnAfterSpellUsed;
        
        event BaseEntity.OnMoveDoneEvent OnMoveDone;

        event BaseEntity.OnStartMoveEvent OnMoveStart;
        
        event BaseEntity.OnMoveStepEvent OnMoveStep;
        
        event BaseEntity.OnEndMoveEvent OnMoveEnd;
        
        /// <summary>
        /// Accepts an asset request for a GameObject so the entity can hold a reference to it.
        /// </summary>
        void KeepAssetRequestReference(IAssetRequest<GameObject> reference);

        /// <summary>
        /// Called with the entity that entered or left this entity's square; the returned delegate
        /// creates a coroutine the caller runs.
        /// </summary>
        Func<System.Collections.IEnumerator> EntityEnteredMySquare(IEntity entity);
        
        Func<System.Collections.IEnumerator> EntityLeftMySquare(IEntity entity);

        void Dispose();

        
        
        #region VISUAL

        System.Collections.IEnumerator OnActivationStart();

        System.Collections.IEnumerator OnPostActivationStart();

        System.Collections.IEnumerator OnActivationEnd();
        
        AssetPath VisualAssetPath { get; }
        
        GameObject Visual { get; }

        ReadOnlyCollection<string> AnimatorTriggers { get; }
        
        List<string> AnimationsTriggered { get; }

        System.Collections.IEnumerator AddVisual();
        
        void SetAnimatorTrigger(string trigger);
        void SetAnimatorState(string stateName);
        
        void RemoveVisual();

        void SetLookAtTarget(Vector3 target);


        #endregion

        #region Power

        int GetAttackModifier(EPowerType powerType);

        int GetDamageModifier(EPowerType powerType);
        
        #endregion

        #region Status

        /// <summary>
        /// overrideDuration defaults to -1, the value used when the caller passes no override.
        /// </summary>
        System.Collections.IEnumerator ReceiveStatus(StatusDataId statusId, IEntity source, int overrideDuration = -1);
        
        void RemoveStatus(StatusDataId statusDataId);
        
        /// <summary>
        /// hiddenRemoval is a required flag on this bulk removal, unlike the single-status
        /// removals.
        /// </summary>
        void RemoveAllStatus(bool hiddenRemoval);
        
        void RemoveStatus(StatusId statusId);
        
        /// <summary>
        /// Removes stackCount stacks of the status identified by id.
        /// </summary>
        void RemoveStatusStack(StatusDataId id, int stackCount);

        int GetStatusRemainingDuration(StatusDataId statusDataId);

        ReadOnlyCollection<StatusInfo> GetDispellableStatus();

        bool HasStatus(StatusDataId statusDataId);
        #endregion
        
        #region Stat

        int GetStat(EStat id);

        StatInfo GetStatInfo(EStat statType);
        
        void AddValueToStat(EStat statType, int value);
        
        StatModifierId AddModifier(EStat stat, StatModifier modifier);
        
        void RemoveModifier(StatModifierId id);
        #endregion

        #region Health

        bool IsDead();
        
        /// <summary>
        /// Damage comes with the dice roll result, the source entity and attack tags.
        /// </summary>
        void ReceiveDamage(int damage, DiceRoller.DiceRollResult rollResult, IEntity source, EAttackTags attackTags);

        void RestorHealth(int restored, IEntity source);
        
        void Die(IEntity source);
        #endregion

        #region Move

        /// <summary>
        /// displayLog defaults to true.
        /// </summary>
        bool CanMove(bool displayLog = true);
        
        bool MustSkipTurn();
        
        #endregion

        #region FloatingText

        void ShowFloatingText(string text, FloatingTextItem.FloatingTextType type);

        #endregion
        
        #region Event

        void NotifySpellUsed(AttackSpell attackSpell, EHitResult result);
        
        void NotifyMoveDone();
        
        /// <summary>
        /// Start and step notifications both carry the source and destination squares;
        /// NotifyMoveEnd is a coroutine instead.
        /// </summary>
        void NotifyMoveStart(SquareId from, SquareId to);
        
        void NotifyMoveStep(SquareId from, SquareId to);
        
        System.Collections.IEnumerator NotifyMoveEnd();
        
        /// <summary>
        /// An event of type Func returning int; with several subscribers, a plain invocation
        /// returns only the last handler's result.
        /// </summary>
        event Func<IEntity, int> OnGetSpecialAttackBonus;

        #endregion

        #region Interaction

        int GetSpecialAttackBonus(IEntity target);
        
        void OnPointerEnter();
        void OnPointerExit();
        void ToggleHitChance(bool isEnabled, int percent);
        #endregion
    }
}
