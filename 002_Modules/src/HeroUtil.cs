/*
 * Static helpers that map between hero enum values, entity ids and hero configs by forwarding to
 * the entity module. The module is looked up lazily and cached; until it is found, every call
 * returns null or EHero.None.
 */
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Entity;

public class HeroUtil
{
    private static IEntityModule entityModule = null;

    public static EntityId GetEntityId(EHero hero)
    {
        if (IsEntityModuleReady())
        {
            return entityModule.GetEntityId(hero);
        }
        return null;
    }

    public static EHero GetHero(EntityId entityId)
    {
        if (IsEntityModuleReady())
        {
            return entityModule.GetHeroEnum(entityId);
        }
        return EHero.None;
    }

    public static HeroConfigEntry GetHeroConfig(EHero hero)
    {
        if (IsEntityModuleReady())
        {
            return entityModule.GetHeroConfig(hero);
        }
        return null;
       
    }
    
    public static HeroConfigEntry GetHeroConfig(EntityId entityId)
    {
        if (IsEntityModuleReady())
        {
            return entityModule.GetHeroConfig(entityId);
        }
        return null;
    }

    /// <summary>
    /// Retries the lookup on each call while the cache is null, and once a module is found keeps it
    /// for the rest of the run.
    /// </summary>
    private static bool IsEntityModuleReady()
    {
        if (entityModule != null)
        {
            return true;
        }
        
        entityModule = GameEngine.Module<IEntityModule>();
        return (entityModule != null);
    }
    
}
