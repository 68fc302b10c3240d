/*
 * Key type: CameraShakeIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class CameraShakeId : Id<CameraShakeId>
    {
        public CameraShakeId(string id) : base(id) {}
    }
}
