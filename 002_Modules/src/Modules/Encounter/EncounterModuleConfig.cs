/*
 * A serialized asset holding the encounter database path, two rates passed to the weight system
 * and the fake entity id used by EncounterModule.
 */
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;
using Modules.Quest;
using UnityEngine.Serialization;
using Util.Weight;

namespace Modules.Encounter
{
    public class EncounterModuleConfig : ScriptableObject
    {
        [SerializeField] private AssetPath encounterDatabase;
        public AssetPath EncounterDatabase => encounterDatabase;    
        /// <summary>
        /// Range keeps inspector edits between -1 and 1; this value becomes the weight system's
        /// first constructor argument.
        /// </summary>
        [SerializeField, Range(-1f, 1f)] private float encounterWeightRefreshRate;
        public float EncounterWeightRefreshRate => encounterWeightRefreshRate;        
        [SerializeField, Range(-1f, 1f)] private float onEncounterDrawRate;
        public float OnEncounterDrawRate => onEncounterDrawRate;
        [SerializeField, IdFromDatabase(typeof(EntityId))] private EntityId fakeEntity;
        public EntityId FakeEntity => fakeEntity;
    }
}
