/*
 * Effect that switches the camera module to the serialized shake context; it does not read the
 * args, so it can run with none.
 */
using System.Collections;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.Effect
{
    public class CameraShakeEffect : BaseEffect
    {
        [SerializeField]
        private CameraShakeId id;

        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
            GameEngine.Module<ICameraModule>().SetShakeContext(id);
            yield return null;
        }
    }
}
