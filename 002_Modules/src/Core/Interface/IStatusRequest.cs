/*
 * Status request that can be yielded until Complete; it exposes the status data and status and
 * builds the status object when asked.
 */
using System;
using System.Collections;
using Modules.AlbeTiaStatus;

namespace Core.Interface
{
    public interface IStatusRequest : IEnumerator, IDisposable
    {
        StatusData statusData { get; }
        
        BaseStatus status { get; }

        bool Complete { get; }

        void CreateStatusObject();
    }
}
