/*
 * Character contract: localized name and description ids, speed range, dice, a settable inventory
 * id, animator triggers and an optional intro animation returned as an IEnumerator; stat change
 * callbacks are added and removed per EStat, and the damage events use BaseCharacter's nested
 * delegate types.
 */
using System.Collections;
using UnityEngine;
using Core.Interface;
using Core.DataTypes;
using Modules.AlbeTiaStats;
using Core.Enum;
using System;
using Modules.Board;
using GameAnalyticsSDK;
using Core;
using I2.Loc;

namespace Modules.Character
{
    public interface IBaseCharacter
    {
        string NameLocId { get; }

        string DescriptionLocId { get; }

        PathfindingRange Speed { get; }

        DiceRoller Dice { get; }

        bool HasIntroAnimation { get; }

        InventoryId InventoryId { get; set; }

        void SetAnimatorTrigger(string trigger);

        bool IsDead();

        void RegisterStatModifiedEvent(EStat stat, Stat.OnStatModified callback);

        void UnRegisterStatModifiedEvent(EStat stat, Stat.OnStatModified callback);

        IEnumerator PlayIntroAnim(Action midAnimationAction = null, bool displayName = true);

        event BaseCharacter.OnWillReceiveDamageEvent OnWillReceiveDamage;
        event BaseCharacter.OnDamageReceivedEvent OnDamageReceived;
    }
}
