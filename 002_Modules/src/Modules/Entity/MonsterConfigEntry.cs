/*
 * Asset data for one monster, adding its entity id, EMonster value and localization ids for its
 * name, description and special ability to the queue icons from CharacterConfigEntry. Two
 * serialized lists hold text rows: each ConditionalBehaviourText pairs a condition with its
 * result, and each MonsterAttackText gives an attack's name and effect along with two numbers,
 * attackValue and damageValue. The getters hand out the lists themselves, so changes made by a
 * caller alter the asset's data.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using System;
using Core.DataTypes;
using Core.Enum;
using Core;

namespace Modules.Entity
{
    public class MonsterConfigEntry : CharacterConfigEntry
    {
        [SerializeField, IdFromDatabase(typeof(EntityId))] private EntityId monsterId;
        [SerializeField] private EMonster monster;
        [SerializeField] [LocId] private string specialAbilityTitleLocId;
        [SerializeField] [LocId] private string specialAbilityDescLocId;
        [SerializeField] [LocId] protected string monsterName;
        [SerializeField] [LocId] protected string monsterDescription;
        

        /// <summary>
        /// Both lists start empty rather than null, so an asset with no rows still returns a list
        /// to iterate.
        /// </summary>
        [SerializeField]
        private List<ConditionalBehaviourText> behavioursLocId = new List<ConditionalBehaviourText>();

        [SerializeField] private List<MonsterAttackText> attacksLocId = new List<MonsterAttackText>();

        public EMonster Monster
        {
            get { return monster; }
        }

        public EntityId MonsterId
        {
            get { return monsterId; }
        }

        public string SpecialAbilityTitleLocId
        {
            get { return specialAbilityTitleLocId; }
        }

        public string SpecialAbilityDescLocId
        {
            get { return specialAbilityDescLocId; }
        }

        public List<ConditionalBehaviourText> BehavioursLocId
        {
            get { return behavioursLocId; }
        }

        public List<MonsterAttackText> AttacksLocId
        {
            get { return attacksLocId; }
        }

        public string MonsterName
        {
            get { return monsterName; }
        }

        public string MonsterDescription
        {
            get { return monsterDescription; }
        }
    }
}

[Serializable]
public class ConditionalBehaviourText
{
    [LocId] public string condition;
    [LocId] public string result;
}

[Serializable]
public class MonsterAttackText
{
    [LocId] public string attackName;
    public int attackValue;
    public int damageValue;
    [LocId] public string effect;
}
