/*
 * Exposes the VFX data as a List through a property without a setter, though the list itself can
 * still be changed.
 */
using System.Collections.Generic;

namespace Modules.Vfx
{
    public interface IVfxDatabase
    {
        List<VfxData> Vfxdatas { get; }
    }
}
