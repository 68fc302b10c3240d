/*
 * Contract for managing the statuses on an owner. Coroutine hooks run on the owner's activation,
 * post-activation and deactivation. Statuses are queried by StatusDataId, added with a source
 * entity, and removed singly, by stack, by type or all at once. Current and dispellable statuses
 * are read as read-only lists, and an event reports modifications.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.AlbeTiaStatus
{
	public interface IStatusSystem
	{
		event StatusSystem.OnStatusModifiedEvent OnStatusModified;

		IEnumerator OnOwnerActivation();
		IEnumerator OnOwnerPostActivation();
		IEnumerator OnOwnerDeactivation();

		bool HasStatus(StatusDataId statusDataId);

		int GetStatusRemainingDuration(StatusDataId statusDataId);
		
		/// <summary>
		/// The name comes back through the setter callback, since an IEnumerator coroutine cannot
		/// return a string.
		/// </summary>
		IEnumerator GetStatusName(StatusDataId statusDataId, Action<string> statusNameSetter);

		/// <summary>
		/// overrideDuration defaults to -1 when the caller leaves it out.
		/// </summary>
		IEnumerator AddStatus(StatusDataId statusDataId, IEntity source, int overrideDuration = -1);

		void RemoveStatus(StatusId id);

		void RemoveStatusStack(StatusDataId id, int stackCount);

		void RemoveAllStatusOfType(StatusDataId statusDataId);

		void RemoveAllStatus(bool HiddenRemoval);

		StatusInfo GetStatusInfo(StatusId id);

		/// <summary>
		/// A ReadOnlyCollection lets callers read the list but not add to it or remove from it.
		/// </summary>
		ReadOnlyCollection<StatusInfo> GetCurrentStatus();

		ReadOnlyCollection<StatusInfo> GetDispellableStatus();
	}
}
