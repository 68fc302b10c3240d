/*
 * Internal contract for visual effects: SpawnVfx places one under a parent, under a named child of
 * a parent, or at a world position, and PrepareVfxPool returns a Coroutine a caller can yield on.
 */
using System;
using Core.DataTypes;
using UnityEngine;
using Modules.Vfx;

namespace Core.Interface
{
    interface IVfxModule : IBaseModule, IDisposable
    {
        bool AutoPool { get; set; }
        VfxObject SpawnVfx(Transform parent, string childName, GenericId vfxId, VfxArguments args = null, Action<VfxObject> onVfxReady = null);
        VfxObject SpawnVfx(Transform parent, GenericId vfxId, VfxArguments args = null, Action<VfxObject> onVfxReady = null);
        VfxObject SpawnVfx(Vector3 position, GenericId vfxId, VfxArguments args = null, Action<VfxObject> onVfxReady = null);

        Coroutine PrepareVfxPool(GenericId vfxId, int quantity);
    }
}
