/*
 * Spawns a visual effect through the VFX module Delay seconds into an animator state, on the
 * animator's object, and tracks each spawned effect. Time accumulates from Time.deltaTime and
 * resets once it passes the state length, and PlayOnce limits spawning to the first pass. When an
 * effect reports done it leaves the list and, with Loop set, is replaced while the state is
 * active. On state exit, parent is cleared to stop looping, and remaining effects are disposed
 * after DestroyAfter seconds.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Vfx;
using UnityEngine;

public class FXInstancer : StateMachineBehaviour
{

    public GenericId vfxId;

    [Space(10)]
    public bool Parent;

    public string ParentTransform;

    public bool Loop;

    [Space(10)]
    public bool PlayOnce = true;

    public float Delay;

    public bool InstantDestroy;

    /// <summary>
    /// A Duration of zero or less spawns effects with playOnce set; a negative DestroyAfter, the
    /// default, leaves effects alone on state exit.
    /// </summary>
    public float Duration = -1;
    public float DestroyAfter = -1;
    
    [Space(10)]
    public Vector3 PositionOffset = new Vector3();
    public Vector3 RotationOffset = new Vector3();

    public Vector3 ScaleOverride = new Vector3(1, 1, 1);

    private float animLength;
    private float frame;
    private IVfxModule vfxModule;
    private Transform parent;
    private bool firstInstance;

    /// <summary>
    /// Effects spawned and not yet done or destroyed.
    /// </summary>
    List<VfxObject> vfxs = new List<VfxObject>();

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        vfxModule = GameEngine.Module<IVfxModule>();
        firstInstance = false;
        frame = 0;
        animLength = stateInfo.length;
        parent = animator.transform;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        frame += Time.deltaTime;
        if (frame > animLength) {
            // Reset for next loop play
            firstInstance = PlayOnce;
            frame = 0;
        }
        if (!firstInstance && frame > Delay) {
            firstInstance = true;
            SpawnVfx(parent);
        }
    }

    /// <summary>
    /// Walks the list backwards; clearing each effect's done callback keeps it from respawning or
    /// removing itself before the delayed destroy runs.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        parent = null;
        // Dispose any remaining objects
        for(int i = vfxs.Count - 1; i >= 0; --i)
        {
            VfxObject vfx = vfxs[i];
            if (vfx != null && DestroyAfter >= 0)
            {
                vfx.ClearOnVfxDoneDelegate();
                GameEngine.CoroutineRunner.Invoke(DelayedDestroy(vfx, DestroyAfter));
            }
        }
    }

    private IEnumerator DelayedDestroy(VfxObject vfx, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (vfx != null)
        {
            vfx.Dispose(InstantDestroy);
        }
        vfxs.Remove(vfx);
    }

    private void SpawnVfx(Transform parent) {
        VfxArguments vfxArg = new VfxArguments() {
            positionOffset = PositionOffset,
            rotationOffset = RotationOffset,
            scale = ScaleOverride,
            duration = Duration,
            setParentNull = !Parent,
            playOnce = Duration <= 0
        };
        // An empty ParentTransform attaches the effect to the animator's transform; otherwise the
        // overload that takes that name is used.
        VfxObject vfx = string.IsNullOrEmpty(ParentTransform) ?
            vfxModule.SpawnVfx(parent, vfxId, vfxArg) :
            vfxModule.SpawnVfx(parent, ParentTransform, vfxId, vfxArg);
        vfx.OnVfxDone += () => OnVfxDone(vfx);
        vfxs.Add(vfx);
    }

    private void OnVfxDone(VfxObject vfx) {
        vfx.ClearOnVfxDoneDelegate();
        vfxs.Remove(vfx);
        // parent is null after state exit, which ends looping.
        if (Loop && parent != null) {
            SpawnVfx(parent);
        }
    }
}
