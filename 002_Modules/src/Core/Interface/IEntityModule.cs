/*
 * Manages entity data: preparing and tearing down the entity container, listing entries, and
 * creating entities through requests. It also maps between EHero values and EntityIds and looks up
 * hero, monster and character config entries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DataTypes;
using Core.Enum;
using Modules.Entity;

namespace Core.Interface
{
    public interface IEntityModule : IBaseModule, System.IDisposable
    {
        void SetupEntityContainer();

        ReadOnlyCollection<EntityEntry> GetAllEntityEntry();
        
        #region EntityRequest

        IEntityRequest GetEntityRequest(EntityId id);
        
        IEntityRequest GetEntityRequest(string id);

        #endregion
        
        void DisposeEntityContainer();

        #region Character Config

        /// <summary>
        /// EntityId and EHero convert both ways through this pair.
        /// </summary>
        EntityId GetEntityId(EHero hero);

        EHero GetHeroEnum(EntityId entityId);
        
        HeroConfigEntry GetHeroConfig(EHero hero);
        
        HeroConfigEntry GetHeroConfig(EntityId entityId);
        
        MonsterConfigEntry GetMonsterConfig(EMonster monster);
        
        MonsterConfigEntry GetMonsterConfig(EntityId entityId);

        CharacterConfigEntry GetCharacterConfig(EntityId entityId);
        #endregion
        
        List<EntityId> GetHeroList();
    }
    
    /// <summary>
    /// Yield it in a coroutine until Complete is true, then read entity.
    /// </summary>
    public interface IEntityRequest : System.Collections.IEnumerator
    {
        IEntity entity { get; }

        bool Complete { get; }
    }
}
