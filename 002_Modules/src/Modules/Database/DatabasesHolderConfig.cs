/*
 * A serialized asset that holds the asset paths of the four databases DatabasesHolder loads, plus
 * the entity id it fetches as the shared fake caster, each exposed through a read-only property.
 */
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;
using UnityEngine.Serialization;

namespace Modules.Database
{
    public class DatabasesHolderConfig : ScriptableObject
    {
        [SerializeField] private AssetPath attackSpellDatabase;
        public AssetPath AttackSpellDatabase => attackSpellDatabase;
        [SerializeField] private AssetPath statusDatabase;
        public AssetPath StatusDatabase => statusDatabase;
        [SerializeField] private AssetPath questDatabase;
        public AssetPath QuestDatabase => questDatabase;
        [SerializeField] private AssetPath spellCardDatabase;
        public AssetPath SpellCardDatabase => spellCardDatabase;
        [SerializeField, IdFromDatabase(typeof(EntityId))] private EntityId fakeEntity;
        public EntityId FakeEntity => fakeEntity;
    }
}
