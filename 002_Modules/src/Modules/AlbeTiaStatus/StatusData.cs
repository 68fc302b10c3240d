using System;
using System.Collections.Generic;
using Core.DataTypes;
using UnityEngine;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// The configuration at the root of a status prefab: what the status is called and shows, how
    /// long it lasts, and what happens when it is received again or meets another status.
    /// </summary>
    public class StatusData : MonoBehaviour
    {
        /// <summary>
        /// What to do when the owner already has a status with the same id.
        /// </summary>
        public enum EStatusConflictResolution
        {
            Refresh,
            AddDuration,
            CancelAdd,
            Replace
        }

        /// <summary>
        /// A status the new one counters when the owner already has it.
        /// </summary>
        [Serializable]
        public class CounterEntry
        {
            /// <summary>
            /// CancelAdd keeps the existing status and drops the new one; Replace removes the
            /// existing status and adds the new one.
            /// </summary>
            public enum ECounterType
            {
                CancelAdd,
                Replace
            }

            [SerializeField, IdFromDatabase(typeof(StatusDataId))]
            private StatusDataId status;
            [SerializeField]
            private ECounterType counterType;

            public StatusDataId Status { get { return status; } }
            public ECounterType CounterType { get { return counterType; } }
        }

        [SerializeField, IdFromDatabase(typeof(StatusDataId))]
        private StatusDataId id;
        [SerializeField, LocId]
        private string titleId;
        [SerializeField, IdFromDatabase(typeof(IconId))]
        private IconId icon;
        [SerializeField]
        private bool hideStatus;
        [SerializeField]
        private bool benefic;
        [SerializeField]
        private bool stackable;
        [SerializeField]
        private bool dispellable;
        /// <summary>
        /// Counted in the owner's turns: one is taken away at the end of each of them.
        /// </summary>
        [SerializeField]
        private int duration;
        [SerializeField]
        private EStatusConflictResolution conflictResolution;
        [SerializeField]
        private List<CounterEntry> counteredStatus = new List<CounterEntry>();

        public StatusDataId Id { get { return id; } }
        public string TitleId { get { return titleId; } }
        public IconId Icon { get { return icon; } }
        public bool HideStatus { get { return hideStatus; } }
        public bool Benefic { get { return benefic; } }
        public bool Stackable { get { return stackable; } }
        public bool Dispellable { get { return dispellable; } }
        public int Duration { get { return duration; } }
        public EStatusConflictResolution ConflictResolution { get { return conflictResolution; } }
        public List<CounterEntry> CounteredStatus { get { return counteredStatus; } }
    }
}
