/*
 * Loader that switches to the MainMenu scene through a coroutine run by
 * GameEngine.CoroutineRunner. It raises OnLoadStart, then a series of OnLoadProgress steps, then
 * OnLoadComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Interface;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Modules.GameSession
{
	public class MainMenuLoader : ILoader
	{
		/// <summary>
		/// Each event starts with an empty handler, so it can be raised without a null check even
		/// when nobody has subscribed.
		/// </summary>
		public event Action OnLoadComplete = () => { };
		public event Action<float> OnLoadProgress = a => { };
		public event Action OnLoadStart = () => { };

		/// <summary>
		/// Returns a new empty list on each read.
		/// </summary>
		public List<GameObject> SceneRootGameObjects => new List<GameObject>();

		public void Load()
		{
			Unload();
			GameEngine.CoroutineRunner.Invoke(StartLoading());
		}

		public void Unload()
		{

		}

		private IEnumerator StartLoading()
		{
			OnLoadStart();
			SceneManager.sceneLoaded += OnSceneLoaded;
			// LoadSceneAsync in its default single mode replaces the loaded scenes. OnSceneLoaded,
			// subscribed just before, removes itself on the first sceneLoaded callback.
			yield return SceneManager.LoadSceneAsync("MainMenu");
			var time = 0f;
			var waitTime = 0.2f;
			// Progress is reported only after the scene has loaded, over a fixed 0.2 s. At 60
			// frames per second time grows by about 0.0167 per frame, which gives roughly 13
			// reports running from 0 up to at most 1.
			while (time <= waitTime)
			{
				OnLoadProgress(time / waitTime);
				time += Time.deltaTime;
				yield return null;
			}
			OnLoadComplete();
		}

		private void OnEmptySceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
		{
			SceneManager.sceneLoaded -= OnEmptySceneLoaded;
		}

		private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
	}
}
