/*
 * Keeps the list of status effects on one entity and drives their lifetime. AddStatus loads status
 * data through a database request and checks it against the current statuses by stacking,
 * countering and conflict rules. Only then does it create the status object under a per-owner
 * "Status" container, give it a fresh id and raise the add events. Turn hooks pass activation
 * calls on to each status and, at deactivation, tick durations and drop expired ones. Removals
 * raise the remove events unless hidden, dispose the status and drop it from the list.
 */
using Core.DataTypes;
using Core.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace Modules.AlbeTiaStatus {
    public class StatusSystem : IStatusSystem {
        public delegate void OnEntityReceiveStatusEvent( IEntity target, StatusData status );
        public delegate void OnEntityRemoveStatusEvent( IEntity target, StatusData status );
        public delegate void OnStatusModifiedEvent( bool added, StatusInfo statusInfo );

        /// <summary>
        /// Both static events start with an empty handler, so they can be raised without a null
        /// check even when nobody subscribed; they are shared by all entities, unlike the
        /// per-instance OnStatusModified.
        /// </summary>
        public static event OnEntityReceiveStatusEvent OnEntityReceiveStatus = ( a, b ) => { };
        public static event OnEntityRemoveStatusEvent OnEntityRemoveStatus = ( a, b ) => { };
        public event OnStatusModifiedEvent OnStatusModified = ( a, b ) => { };

        private IDatabasesHolder database;

        /// <summary>
        /// Holds live statuses in the order they were added; the resolution helpers scan it from
        /// the end, so the most recently added match is the one they act on.
        /// </summary>
        private List<BaseStatus> statuses = new List<BaseStatus>();

        /// <summary>
        /// Counter for ids unique within this system only; it is incremented before use, so the
        /// first status gets id "1", the second "2", and so on.
        /// </summary>
        private int idPool = 0;
        private IEntity owner;
        private Transform container;

        public StatusSystem( IEntity owner ) {
            this.owner = owner;

            database = GameEngine.Module<IDatabasesHolder>();

            // Status objects created by requests are parented here, keeping them under the owner's
            // transform.
            container = new GameObject( "Status" ).transform;
            container.SetParent( owner.Transform, false );
        }

        private StatusId GetNewStatusId() {
            idPool++;
            return new StatusId( idPool.ToString() );
        }

        #region TurnEvents

        public IEnumerator OnOwnerActivation() {
            // Iterates a snapshot because a status coroutine may remove statuses while it runs;
            // the Contains check skips any status removed earlier in the same pass.
            BaseStatus[] statusCopy = statuses.ToArray();

            foreach(BaseStatus s in statusCopy) {
                if(!statuses.Contains( s )) {
                    continue;
                }

                yield return s.OnOwnerActivation();
            }
        }

        public IEnumerator OnOwnerPostActivation() {
            BaseStatus[] statusCopy = statuses.ToArray();


            foreach(BaseStatus s in statusCopy) {
                if(!statuses.Contains( s )) {
                    continue;
                }

                yield return s.OnOwnerPostActivation();
            }
        }

        public IEnumerator OnOwnerDeactivation() {
            UpdateStatusDuration();
            yield break;
        }

        /// <summary>
        /// called at Deactivationm of owner
        /// </summary>
        public void UpdateStatusDuration() {
            // Walks backwards so that RemoveStatus deleting the current entry does not shift the
            // entries still to be visited.
            for(int i = statuses.Count - 1; i >= 0; i--) {
                BaseStatus status = statuses[i];
                bool statusIsRunning = status.UpdateStatusDuration();

                //If the status has no more lifespan we disable it.
                if(!statusIsRunning) {
                    RemoveStatus( status.Id );
                }
            }
        }

        #endregion TurnEvents

        /// <summary>
        /// Matches on the data id, not the instance id, so any live instance of that status counts.
        /// </summary>
        public bool HasStatus( StatusDataId statusDataId ) => statuses.Find( (c)  => (c.Data.Id == statusDataId) ) != null;

        public int GetStatusRemainingDuration( StatusDataId statusDataId ) {
            BaseStatus status = statuses.Find( (c)  => (c.Data.Id == statusDataId) );
            // A missing status reports 0, the same as a status with no duration left.
            return status != null ? status.Duration : 0;
        }

        public IEnumerator GetStatusName( StatusDataId statusDataId, Action<string> statusNameSetter ) {
            // Loads the status data only to read its title id; no status object is created, and
            // the request is disposed right after the setter runs.
            IStatusRequest request = database.GetStatusRequest( statusDataId, container );
            yield return request;
            statusNameSetter( request.statusData.TitleId );
            request.Dispose();
        }

        /// <summary>
        /// The stack, counter and conflict checks run in this order and stop at the first that
        /// returns true; each may change existing statuses before the new one is rejected. For
        /// example, a stackable status already present only gains one stack, and the conflict rules
        /// are never consulted.
        /// </summary>
        public IEnumerator AddStatus( StatusDataId statusDataId, IEntity source, int overrideDuration = -1 ) {
            //get data and status
            IStatusRequest request = database.GetStatusRequest( statusDataId, container );

            //wait to load the status
            yield return request;

            //record data for easier access and for build data
            StatusData data = request.statusData;

            //try to add a stack when it's stackable, skip the status creation if it is
            if(IsStackAdded( data ) || IsStatusCountered( data ) || IsStatusConflicting( data )) {
                request.Dispose();
                yield break;
            }

            //Create the new status object.
            request.CreateStatusObject();

            //Record reference to that object
            BaseStatus status = request.status;

            //initilaizes the data
            status.Init( request, GetNewStatusId(),
                         owner, source,
                         RemoveStatus );


            //add the status information to the full list of current entity status
            statuses.Add( status );

            //send message of the modification
            OnStatusModified( true, status.GetStatusInfo() );
            // The events are raised before overrideDuration is applied, so the StatusInfo sent to
            // OnStatusModified comes from the status as initialized.
            OnEntityReceiveStatus( owner, status.Data );

            // Only positive values apply; the default of -1 and 0 keep the duration set by Init.
            if(overrideDuration > 0) {
                status.SetDuration( overrideDuration );
            }
        }

        #region AddStatusResolution

        /// <summary>
        /// Returns true after adding one stack to the newest instance with the same data id;
        /// non-stackable data always falls through to the other checks.
        /// </summary>
        private bool IsStackAdded( StatusData data ) {
            if(!data.Stackable) {
                return false;
            }

            for(int i = statuses.Count - 1; i >= 0; i--) {
                if(statuses[i].Data.Id != data.Id) {
                    continue;
                }

                statuses[i].AddStack( 1 );
                return true;
            }

            return false;
        }

        private bool IsStatusCountered( StatusData data ) {
            if(data.CounteredStatus.Count == 0) {
                return false;
            }

            // For each current status, from newest to oldest, it looks for a counter entry naming
            // it, and the first match decides. CancelAdd keeps the existing status and blocks the
            // add. Replace removes it and lets the add go on. Any other type removes it and blocks
            // the add.
            for(int i = statuses.Count - 1; i >= 0; i--) {
                StatusData.CounterEntry entry = data.CounteredStatus.FirstOrDefault( (cs)  => (cs.Status == statuses[i].Data.Id) );
                if(entry == null) {
                    continue;
                }

                if(entry.CounterType != StatusData.CounterEntry.ECounterType.CancelAdd) {
                    RemoveStatus( statuses[i].Id );
                }

                return entry.CounterType != StatusData.CounterEntry.ECounterType.Replace;
            }

            return false;
        }

        private bool IsStatusConflicting( StatusData data ) {
            for(int i = statuses.Count - 1; i >= 0; i--) {
                if(statuses[i].Data.Id != data.Id) {
                    continue;
                }

                // Only reached for a status with the same data id. Refresh, AddDuration and
                // CancelAdd keep the existing instance and block the new one. Replace removes the
                // existing one and returns false, so AddStatus goes on to create the new instance.
                switch(data.ConflictResolution) {
                    case StatusData.EStatusConflictResolution.Refresh: {
                            statuses[i].RefreshDuration();
                        }
                        return true;
                    case StatusData.EStatusConflictResolution.AddDuration: {
                            statuses[i].AddDuration( data.Duration );
                        }
                        return true;
                    case StatusData.EStatusConflictResolution.CancelAdd: {
                        }
                        return true;
                    case StatusData.EStatusConflictResolution.Replace: {
                            RemoveStatus( statuses[i].Id );
                        }
                        return false;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return false;
        }

        #endregion AddStatusResolution

        #region RemoveStatus

        public void RemoveStatusStack( StatusDataId id, int stackCount ) {
            for(int i = statuses.Count - 1; i >= 0; i--) {
                if(statuses[i].Data.Id != id) {
                    continue;
                }

                // Every instance with this data id is handled. With stack 3, removing 2 calls
                // AddStack(-2) and leaves 1. Removing 3 or more disposes the instance and drops it
                // after raising the remove events.
                if(statuses[i].Stack <= stackCount) {
                    OnStatusModified( false, statuses[i].GetStatusInfo() );
                    OnEntityRemoveStatus( owner, statuses[i].Data );

                    statuses[i].Dispose();
                    statuses.RemoveAt( i );
                } else {
                    statuses[i].AddStack( -stackCount );
                }
            }
        }

        /// <summary>
        /// Allow to remove all instances of a specific status
        /// </summary>
        public void RemoveAllStatusOfType( StatusDataId statusDataId ) {
            for(int i = statuses.Count - 1; i >= 0; i--) {
                if(statuses[i].Data.Id != statusDataId) {
                    continue;
                }

                OnStatusModified( false, statuses[i].GetStatusInfo() );
                OnEntityRemoveStatus( owner, statuses[i].Data );

                statuses[i].Dispose();
                statuses.RemoveAt( i );
            }
        }

        public void RemoveAllStatus( bool HiddenRemoval ) {
            for(int i = statuses.Count - 1; i >= 0; i--) {
                // HiddenRemoval skips both remove events, but statuses are still disposed and
                // removed.
                if(!HiddenRemoval) {
                    OnStatusModified( false, statuses[i].GetStatusInfo() );
                    OnEntityRemoveStatus( owner, statuses[i].Data );
                }

                statuses[i].Dispose();
                statuses.RemoveAt( i );
            }
        }

        /// <summary>
        /// Used to remove a status when status was last used or it's time was elapsed;
        /// </summary>
        public void RemoveStatus( StatusId id ) {
            // Looks up by instance id, so a stale or already removed id is ignored without raising
            // events; it is also the callback handed to each status in Init.
            BaseStatus status = statuses.FirstOrDefault( (s)  => (s.Id == id) );

            if(status != null) {
                OnStatusModified( false, status.GetStatusInfo() );
                OnEntityRemoveStatus( owner, status.Data );

                status.Dispose();
                statuses.Remove( status );
            }
        }

        #endregion RemoveStatus

        /// <summary>
        /// Retrieve the read only data of a specific status
        /// </summary>
        public StatusInfo GetStatusInfo( StatusId id ) {
            // Expects an id of a status still in the list; the lookup result is used without a
            // null check.
            BaseStatus status = statuses.FirstOrDefault( (s)  => (s.Id == id) );
            return status.GetStatusInfo();
        }

        /// <summary>
        /// Used to get a list of all current Status Objects affecting entity
        /// </summary>
        public ReadOnlyCollection<StatusInfo> GetCurrentStatus() {
            // Builds a fresh snapshot list each call, so later changes to statuses do not show up
            // in the returned collection.
            List<StatusInfo> infos = statuses.Select( (s)  => (s.GetStatusInfo()) ).ToList();
            return new ReadOnlyCollection<StatusInfo>( infos );
        }

        /// <summary>
        /// Same as GetCurrentStatus, but only statuses whose data is marked Dispellable are
        /// included.
        /// </summary>
        public ReadOnlyCollection<StatusInfo> GetDispellableStatus() {
            List<StatusInfo> infos = statuses.Where( (s)  => (s.Data.Dispellable) ).Select( (s)  => (s.GetStatusInfo()) ).ToList();
            return new ReadOnlyCollection<StatusInfo>( infos );
        }
    }
}
