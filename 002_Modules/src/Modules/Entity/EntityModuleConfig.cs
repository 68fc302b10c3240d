/*
 * Serialized asset read by EntityModule: hero and monster config arrays for lookups by enum or id,
 * plus the asset path of the entity database loaded after this config.
 */
using Torrotor.Framework.AssetBundle;
// Unity
using UnityEngine;

namespace Modules.Entity
{
    public class EntityModuleConfig : ScriptableObject
    {
        // Public Field
        public HeroConfigEntry[] HeroConfigs { get { return heroConfigs; } }
        public MonsterConfigEntry[] MonsterConfigs { get { return monsterConfigs; } }
        public AssetPath EntityDatabase { get { return entityDatabase; } }

        // Component Reference
        [SerializeField] private HeroConfigEntry[] heroConfigs = null;
        [SerializeField] private MonsterConfigEntry[] monsterConfigs = null;

        [SerializeField] private AssetPath entityDatabase = null;

    }
}
