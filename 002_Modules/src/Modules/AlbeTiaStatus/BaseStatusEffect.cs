using System.Collections;
using Core;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    ///     <para>Serves as a simple interface. Defines common functionality shared by all status effects.</para>
    /// </summary>
    public abstract class BaseStatusEffect : MonoBehaviour
    {
        /// <summary>
        /// <para>Necessary init to any status effect.</para>
        /// </summary>
        /// <param name="id">The id of the status the effect belong to.</param>
        /// <param name="owner">The entity that owns this effect.</param>
        /// <param name="status">An instance of the status that holds this effect.</param>
        public abstract void Init(StatusId id, IEntity owner, ICompositeStatus status);

        /// <summary>
        /// <para>Necessary dispose to any status effect.</para>
        /// </summary>
        public abstract void Dispose();

		/// <summary>
        /// <para>A event raised on activation of owner.</para>
        /// </summary>
		public virtual IEnumerator OnOwnerActivation()
		{ yield break; }
		
		/// <summary>
        /// <para>A event raised on post activation of owner.</para>
        /// </summary>
		public virtual IEnumerator OnOwnerPostActivation()
		{ yield break; }
    }
}
