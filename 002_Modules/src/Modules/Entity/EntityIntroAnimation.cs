/*
 * Plays an entity's intro camera sequence. It lends the shared camera to a local anchor, resets
 * the camera's pose and runs a camera Animation, optionally starting boss music. Dispose then
 * hands the camera back. The trigger name, done-event name and duration are serialized values
 * exposed for other code to read.
 */
using Core.Interface;
using UnityEngine;
using UnityEngine.Events;

namespace Modules.Entity
{
    public class EntityIntroAnimation : MonoBehaviour
    {
        public string AnimationTrigger { get { return animationTrigger; } }
        public string OnDoneEvent { get { return onDoneEvent; } }
        public float IntroductionDuration { get { return introductionDuration; } }

        [SerializeField] private string animationTrigger = null;
        [SerializeField] private string onDoneEvent = null;

        [SerializeField] private Animation cameraAnimation = null;
        [SerializeField] private Transform cameraAnchor = null;

        [SerializeField] private float introductionDuration;

        private ICameraModule cameraModule;


        private void Awake()
        {
            // Resolved once in Awake, so PlayCameraAnim and Dispose rely on Awake having run
            // first.
            cameraModule = GameEngine.Module<ICameraModule>();
        }

        public void PlayCameraAnim(bool playBossMusic)
        {
            cameraModule.BorrowCamera(cameraAnchor);
            // Reads the anchor's first child as the borrowed camera and zeroes its local pose, so
            // the animation starts exactly from the anchor.
            Transform cameraTransform = cameraAnchor.GetChild(0);
            cameraTransform.localEulerAngles = Vector3.zero;
            cameraTransform.localPosition= Vector3.zero;
            cameraAnimation.Play();

            if(playBossMusic)
            {
                StartCoroutine(GameEngine.Module<IGamePhasesModule>().StartBossMusic());
            }
        }

        public Coroutine Dispose()
        {
            // Returns the reset coroutine so callers can yield until the camera is back at this
            // entity's position.
            return cameraModule.ResetCamera(transform.position);
        }
    }
}
