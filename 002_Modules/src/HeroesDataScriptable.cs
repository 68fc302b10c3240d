/*
 * Asset listing one HeroData record per hero, tying an EHero value to its entity id, locked and
 * unlocked icons and localization ids for class, ability name and ability description. Lookups
 * scan the list linearly and return the first record matching the hero or the entity id, so with
 * duplicate entries only the first one is ever found.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.DataTypes;
using UnityEngine;
using Core.Enum;
using UnityEngine.Serialization;

public class HeroesDataScriptable : ScriptableObject
{
    [Serializable]
    public class HeroData
    {
        [SerializeField] private EHero hero;
        [SerializeField, IdFromDatabase(typeof(EntityId))] private EntityId entityId;
        [SerializeField, IdFromDatabase(typeof(IconId))] private IconId lockedIcon;
        [SerializeField, IdFromDatabase(typeof(IconId))] private IconId unlockedIcon;
        [SerializeField, LocId] protected string heroClass;
        [SerializeField, LocId] protected string abilityName;
        [SerializeField, LocId] protected string abilityDescription;

        public EntityId EntityId
        {
            get { return entityId; }
        }

        public EHero Hero
        {
            get { return hero; }
        }

        public IconId LockedIcon
        {
            get { return lockedIcon; }
        }

        public IconId UnlockedIcon
        {
            get { return unlockedIcon; }
        }

        public string HeroClass
        {
            get { return heroClass; }
        }

        public string AbilityName
        {
            get { return abilityName; }
        }

        public string AbilityDescription
        {
            get { return abilityDescription; }
        }
    }

    /// <summary>
    /// FormerlySerializedAs lets assets saved under the older field name still load into this list.
    /// </summary>
    [SerializeField, FormerlySerializedAs("heroEntityIds")] private List<HeroData> heroesData = new List<HeroData>();

    public EntityId GetEntityId(EHero hero)
    {
        HeroData heroData = heroesData.Find(x => x.Hero == hero);
        if (heroData != null)
        {
            return heroData.EntityId;
        }

        return null;
    }

    public EHero GetHeroByEntityId(EntityId entityId)
    {
        HeroData heroData = heroesData.Find(x => x.EntityId == entityId);
        // An id with no record maps to EHero.None rather than failing.
        return (heroData != null) ? heroData.Hero : EHero.None;
    }

    public HeroData GetHeroData(EHero hero)
    {
        // Returns null when no record matches, so callers must check the result.
        return heroesData.Find(x => x.Hero == hero);
    }

    public HeroData GetHeroData(EntityId heroId)
    {
        return heroesData.Find(x => x.EntityId == heroId);
    }
}
