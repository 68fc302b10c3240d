/*
 * Triggers a camera shake with id once Delay seconds have passed in an animator state, timing it
 * with Time.deltaTime sums that reset each time they pass the state's length. With PlayOnce set, a
 * looping state shakes only in its first pass; otherwise it shakes in every pass.
 */
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

public class CameraShakeCaller : StateMachineBehaviour {
    public CameraShakeId id;

    [Space(10)]
    public bool PlayOnce = true;

    public float Delay;

    private float animLength;
    private float frame;
    private bool firstInstance = false;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        firstInstance = false;
        frame = 0;
        animLength = stateInfo.length;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        frame += Time.deltaTime;
        // If Delay is not below the state length, the timer resets before it can pass Delay, so no
        // shake fires.
        if (frame > animLength) {
            // Reset for next loop play
            firstInstance = PlayOnce;
            frame = 0;
        }
        if (!firstInstance && frame > Delay) {
            firstInstance = true;
            CallCameraShake();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    }

    private void CallCameraShake() {
        GameEngine.Module<ICameraModule>().SetShakeContext(id);
    }
}
