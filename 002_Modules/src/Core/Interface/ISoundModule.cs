/*
 * Sound control: per-type volume modifiers, sound bank loading and unloading, playing sounds
 * attached to a transform, at a position or without either, stopping groups, and applying saved
 * settings.
 */
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Modules.Save;
using Modules.Sound;
using UnityEngine;

namespace Core.Interface
{
    internal interface ISoundModule : IBaseModule, System.IDisposable
	{
        int GetVolumeModifier( ESoundType type );

		void SetVolumeModifier(ESoundType type, int modifier );

		/// <summary>
		/// A coroutine, so a bank can be loaded before its sounds are played.
		/// </summary>
		System.Collections.IEnumerator PreloadSoundBank(SoundBankId bankId );

		void UnloadSoundBank(SoundBankId bankId );

		/// <summary>
		/// Every PlaySound overload returns a SoundObject and can also report it through
		/// onSoundReady; args and callback default to null.
		/// </summary>
		SoundObject PlaySound(Transform parent, string childName, SoundId soundId, SoundArguments args = null, System.Action<SoundObject> onSoundReady = null );

		SoundObject PlaySound(Transform parent, SoundId soundId, SoundArguments args = null, System.Action<SoundObject> onSoundReady = null);

		SoundObject PlaySound(Vector3 position, SoundId soundId, SoundArguments args = null, System.Action<SoundObject> onSoundReady = null);

		SoundObject PlaySound(SoundId soundId, SoundArguments args = null, System.Action<SoundObject> onSoundReady = null);

		void StopSoundGroup(SoundId soundId);

		/// <summary>
		/// Called with no arguments to refresh the sounds currently playing.
		/// </summary>
		void UpdatePlayingSounds();
		
        void InitializeFromSaveGame( SettingsSave settingsSave );
	}
}
