using System;
using System.Collections;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// One status instance on an entity, spawned from its prefab by a status request. It starts
    /// with one stack and the data's duration; StatusSystem takes one turn from the duration at
    /// each end of the owner's turn and removes the status when none is left.
    /// </summary>
    public abstract class BaseStatus : MonoBehaviour
    {
        private IStatusRequest request;
        private Action<StatusId> onRemove;

        protected IEntity owner;
        protected IEntity source;
        protected int duration;
        protected int stack;

        public StatusData Data { get; private set; }
        public StatusId Id { get; private set; }
        public int Duration { get { return duration; } }
        public int Stack { get { return stack; } }

        /// <summary>
        /// The request is kept so Dispose can release the prefab; onRemove is how the status asks
        /// its system to remove it.
        /// </summary>
        public virtual void Init(IStatusRequest request, StatusId id, IEntity owner, IEntity source, Action<StatusId> onRemove)
        {
            this.request = request;
            this.Id = id;
            this.owner = owner;
            this.source = source;
            this.onRemove = onRemove;
            Data = request.statusData;
            duration = Data.Duration;
            stack = 1;
        }

        public virtual IEnumerator OnOwnerActivation() { yield break; }

        public virtual IEnumerator OnOwnerPostActivation() { yield break; }

        /// <summary>
        /// Takes one turn away; returns whether any is left.
        /// </summary>
        public bool UpdateStatusDuration()
        {
            duration--;
            return duration > 0;
        }

        public void SetDuration(int value)
        {
            duration = value;
        }

        public void AddDuration(int value)
        {
            duration += value;
        }

        public void RefreshDuration()
        {
            duration = Data.Duration;
        }

        /// <summary>
        /// Changes the count only; the caller decides what an empty stack means.
        /// </summary>
        public void AddStack(int count)
        {
            stack += count;
        }

        public StatusInfo GetStatusInfo()
        {
            return new StatusInfo(Data, Id, owner, source);
        }

        /// <summary>
        /// Asks the owning system to remove this status; the system then calls Dispose.
        /// </summary>
        protected void Remove()
        {
            onRemove(Id);
        }

        /// <summary>
        /// Releases the prefab and destroys the spawned object.
        /// </summary>
        public virtual void Dispose()
        {
            request.Dispose();
            Destroy(gameObject);
        }
    }
}
