/*
 * Lists the encounters, each as an id paired with an asset path, and exposes them read-only.
 */
using System.Collections.ObjectModel;
using Core.DataTypes;
using UnityEngine;

namespace Modules.Encounter
{
    public class EncounterDatabase : ScriptableObject
    {
        [SerializeField] private EncounterEntry[] encounters;

        /// <summary>
        /// Wraps the serialized array without copying it, allocating a new wrapper on each access.
        /// </summary>
        public ReadOnlyCollection<EncounterEntry> Encounters => new ReadOnlyCollection<EncounterEntry>(encounters);
    }

    [System.Serializable]
    public class EncounterEntry
    {
        [SerializeField, HideInInspector] private string debugId;

        [SerializeField] private EncounterId id;
        [SerializeField] private Torrotor.Framework.AssetBundle.AssetPath path;

        public EncounterEntry(EncounterId id, Torrotor.Framework.AssetBundle.AssetPath path)
        {
            this.id = id;
            // The id's string form is stored at construction in a hidden field.
            this.debugId = id.ToString();
            this.path = path;
        }

        public EncounterId Id => id;
        public Torrotor.Framework.AssetBundle.AssetPath Path => path;
    }
}
