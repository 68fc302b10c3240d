using Core.DataTypes;
using Core.Interface;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// Read-only view of one status on an entity, as listeners and the UI receive it.
    /// </summary>
    public class StatusInfo
    {
        public StatusInfo(StatusData data, StatusId id, IEntity owner, IEntity source)
        {
            Data = data;
            Id = id;
            Owner = owner;
            Source = source;
        }

        public StatusData Data { get; private set; }

        /// <summary>
        /// The id of this one instance, so removing by it leaves other instances of the same status.
        /// </summary>
        public StatusId Id { get; private set; }

        public IEntity Owner { get; private set; }

        /// <summary>
        /// The entity that applied the status.
        /// </summary>
        public IEntity Source { get; private set; }
    }
}
