/*
 * A state machine behaviour on an animator state that plays sounds through the sound module as the
 * state is entered, while it runs and on exit. OnStateEnter resets the timers and plays the start
 * sound. OnStateUpdate accumulates time and plays the update sound once Delay has passed.
 * OnStateExit schedules disposal of still-tracked sounds and plays the exit sound. Spawned sounds
 * stay in sfxs until a completion callback or DelayedDestroy removes them.
 */
using Core.DataTypes;
using Core.Interface;
using Modules.Sound;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SFXInstancer : StateMachineBehaviour {
	public SoundId updatedSfxId;
	public SoundId startSfxId;
	public SoundId exitSfxId;

	[Space(10)]
	public bool PlayOnce = true;
	[Space(10)]
	public bool Parent = false;
	public string ParentTransform;
	public bool Loop = false;
	public float Delay = 0f;
	public float Duration = -1f;
	public float DestroyAfter = -1;
	public bool InstantDestroy;

	[Space(10)]
	public Vector3 PositionOffset = Vector3.zero;

	private float animLength;
	private float frame;
	private ISoundModule sfxModule;
	List<SoundObject> sfxs = new List<SoundObject>();
	Transform parent;
	bool firstInstance;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		sfxModule = GameEngine.Module<ISoundModule>();
		firstInstance = false;
		frame = 0;
		animLength = stateInfo.length;
		parent = animator.transform;

		if (startSfxId != new SoundId(string.Empty)) {
			SpawnSfx(parent, startSfxId, OnStartSoundComplete);
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		frame += Time.deltaTime;
		// Each time elapsed time passes the state length, PlayOnce decides whether the update
		// sound may play again. With a length of 1s, a Delay of 0.2 and PlayOnce false, it plays
		// about 0.2s into every cycle.
		if (frame > animLength) {
			firstInstance = PlayOnce;
			frame = 0;
		}
		if (!firstInstance && frame > Delay) {
			firstInstance = true;
			SpawnSfx(parent, updatedSfxId, OnUpdatedSoundComplete);
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		for (int i = sfxs.Count - 1; i >= 0; i--) {
			var sfx = sfxs[i];

			// A negative DestroyAfter, which is the default, leaves tracked sounds to finish on
			// their own. Clearing OnSoundComplete first stops the completion handlers, including
			// the Loop respawn, from running as well.
			if (sfx != null && DestroyAfter >= 0) {
				sfx.OnSoundComplete = null;
				GameEngine.CoroutineRunner.Invoke(DelayedDestroy(sfx, DestroyAfter));
			}
		}

		if (exitSfxId != new SoundId(string.Empty)) {
			SpawnSfx(parent, exitSfxId, OnExitSoundComplete);
		}

		// Clearing parent is what stops OnUpdatedSoundComplete from respawning a looping sound
		// after the state has exited.
		parent = null;
	}

	private IEnumerator DelayedDestroy(SoundObject sfx, float delay) {
		yield return new WaitForSeconds(delay);

		if (sfx != null) {
			sfx.Dispose(InstantDestroy);
		}

		sfxs.Remove(sfx);
	}

	void SpawnSfx(Transform parent, SoundId id, System.Action<SoundObject, SoundId> callback) {
		var args = new SoundArguments
		{
			positionOffset = PositionOffset,
			duration = Duration
		};

		// With an empty ParentTransform the sound attaches to the animator's transform; otherwise
		// the named transform is also passed to PlaySound.
		var sfx = string.IsNullOrEmpty(ParentTransform) ? sfxModule.PlaySound(parent, id, args) : sfxModule.PlaySound(parent, ParentTransform, id, args);

		if (sfx != null) {
			// The closure captures the SoundId, so each completion handler knows which sound to
			// respawn.
			sfx.OnSoundComplete = () => callback(sfx, id);
			sfxs.Add(sfx);
		}
	}

	void OnUpdatedSoundComplete(SoundObject sfx, SoundId id) {
		sfx.OnSoundComplete = null;
		sfxs.Remove(sfx);

		if (Loop && parent != null) {
			SpawnSfx(parent, id, OnUpdatedSoundComplete);
		}
	}

	void OnStartSoundComplete(SoundObject sfx, SoundId id) {
		sfx.OnSoundComplete = null;
		sfxs.Remove(sfx);
	}

	void OnExitSoundComplete(SoundObject sfx, SoundId id) {
		sfx.OnSoundComplete = null;
		sfxs.Remove(sfx);
		GameEngine.CoroutineRunner.Invoke(DelayedDestroy(sfx, DestroyAfter));
	}
}
