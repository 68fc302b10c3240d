/*
 * Loads the assets and scene for the board game as one coroutine and reports progress from 0 to 1
 * through events. Load releases earlier requests, then StartLoading runs these steps in order:
 * tile visuals for the quest's environment, entity prefabs and their visual assets, the
 * environment's board scene, and a short progress ramp before OnLoadComplete. Each asset request
 * it keeps goes into assetLoaded, which Unload releases and clears. A one-shot sceneLoaded handler
 * captures the loaded scene, and SceneRootGameObjects exposes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Modules.Board
{
    public class BoardGameLoader : ILoader
    {
        /// <summary>
        /// Scene chosen when the quest environment is Dungeon; any other environment gets the
        /// jungle scene below.
        /// </summary>
        private const string BOARDGAME_SCENE_NAME = "BoardGame";
        private const string JUNGLE_BOARDGAME_SCENE_NAME = "BoardGame_Jungle";

        /// <summary>
        /// Shared running progress; each loading step reads it as its starting point and adds its
        /// own share.
        /// </summary>
        private float currentLoadingProgress = 0;
        /// <summary>
        /// Events start with an empty handler, so they can be invoked without a null check.
        /// </summary>
        public event Action OnLoadStart = () => { };
        public event Action OnLoadComplete = () => { };
        public event Action<float> OnLoadProgress = (a) => { };

        private Scene boardGameScene;
        /// <summary>
        /// Requests held by this loader so that Unload can release them; LoadTiles and LoadEntities
        /// append to it.
        /// </summary>
        private List<IAssetRequest<UnityEngine.Object>> assetLoaded = new List<IAssetRequest<UnityEngine.Object>>();

        /// <summary>
        /// Unload runs first so a second Load does not keep the previous set of requests alive;
        /// progress then restarts at 0 before the coroutine is handed off.
        /// </summary>
        public void Load()
        {
            Unload();
            currentLoadingProgress = 0;
            OnLoadStart.Invoke();
            OnLoadProgress.Invoke(currentLoadingProgress);
            GameEngine.CoroutineRunner(StartLoading());
        }

        public void Unload()
        {
            foreach (var assetRequest in assetLoaded)
            {
                assetRequest.Unload();
            }

            assetLoaded.Clear();
        }

        /// <summary>
        /// Shares of the bar: tiles take 0.25 and entities take 0.25, so the ramp after the scene
        /// load fills the remaining 0.5.
        /// </summary>
        private IEnumerator StartLoading()
        {
            yield return LoadTiles(0.25f);

            yield return LoadEntities(0.25f);

            // Subscribed just before the scene load so OnSceneLoaded captures the board scene; the
            // handler removes itself on its first call.
            SceneManager.sceneLoaded += OnSceneLoaded;

            var gameSessionModule = GameEngine.Module<IGameSessionModule>();
            var sceneName = gameSessionModule.CurrentQuestData.AdventureSetup.Environment == EEnvironment.Dungeon
                ? BOARDGAME_SCENE_NAME
                : JUNGLE_BOARDGAME_SCENE_NAME;
            // Single mode replaces the scenes currently loaded; the coroutine resumes once the
            // async load has completed.
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);

            // Ramps progress from its current value toward 1 over 0.01 seconds of frame time.
            // Example: start 0.5, remain 0.5 and time 0.005 give 0.5 + (0.005 / 0.01) × 0.5 =
            // 0.75.
            float time = 0;
            float startLoadingProgress = currentLoadingProgress;
            float remain = 1 - startLoadingProgress;
            float fakeLoadingTime = 0.01f;
            while (time <= fakeLoadingTime)
            {
                currentLoadingProgress = startLoadingProgress + (time / fakeLoadingTime) * remain;
                OnLoadProgress(currentLoadingProgress);
                time += Time.deltaTime;
                yield return null;
            }

            // The loop exits once time passes 0.01, so its last value can be below 1; this sets
            // exactly 1 before signalling completion.
            CurrentLoadingProgress = 1;
            OnLoadComplete();
        }

        /// <summary>
        /// Removes itself so only the first scene loaded after subscription is stored.
        /// </summary>
        private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            boardGameScene = scene;
        }

        /// <summary>
        /// Collects the visual asset paths of tiles whose environment matches the quest's, requests
        /// each one, and advances progress by percentRatio in proportion to the assets processed.
        /// </summary>
        private IEnumerator LoadTiles(float percentRatio)
        {
            float startLoadingProgress = currentLoadingProgress;
            int loadedCount = 0;

            List<AssetPath> assetToLoad = new List<AssetPath>();
            var currentEnvironment = GameEngine.Module<IGameSessionModule>().CurrentQuestData.AdventureSetup
                .Environment;
            var tileData = GameEngine.Module<IBoardModule>().GetAllTileData();
            foreach (var td in tileData)
            {
                // Tiles of other environments are skipped, so only the current board's visuals are
                // requested.
                if (td.TileEnvironment != currentEnvironment)
                    continue;
                if (td != null && td.Visual != null)
                {
                    foreach (var visual in td.Visual)
                    {
                        if (visual is not null)
                        {
                            assetToLoad.Add(visual);
                        }
                    }
                }
            }
            
      
            int total = assetToLoad.Count;
            foreach (var ap in assetToLoad)
            {
                var asset = GameEngine.AssetBundleModule.GetAsset<UnityEngine.Object>(ap);

                // A request already in assetLoaded is neither added again nor waited on, but it
                // still counts toward progress.
                if (!assetLoaded.Contains(asset))
                {
                    assetLoaded.Add(asset);
                    yield return asset;
                }

                loadedCount++;
                // Example: start 0, ratio 0.25 and total 4; after the second asset this gives 0 +
                // (2 / 4) × 0.25 = 0.125.
                float loadingProgress = startLoadingProgress + (((float)loadedCount) / total) * percentRatio;
                CurrentLoadingProgress = loadingProgress;
                OnLoadProgress(loadingProgress);
            }

            // Lands exactly on start + percentRatio, which also covers an empty list where the
            // loop never runs.
            CurrentLoadingProgress = startLoadingProgress + percentRatio;
            OnLoadProgress(currentLoadingProgress);
        }

        /// <summary>
        /// Requests each path and waits only for requests not already in assetLoaded. It appends
        /// every request to loadedList and reports (loaded, total) after each one; LoadEntities
        /// uses that report to detect completion.
        /// </summary>
        private IEnumerator LoadAssetPaths(List<AssetPath> assetToLoad, Action<int, int> callback, List<IAssetRequest<UnityEngine.Object>> loadedList)
        {
            int total = assetToLoad.Count;
            int nbLoaded = 0;
            foreach (var ap in assetToLoad)
            {
                var asset = GameEngine.AssetBundleModule.GetAsset<UnityEngine.Object>(ap);
                if (!assetLoaded.Contains(asset))
                {
                    yield return asset;
                }

                nbLoaded++;
                loadedList.Add(asset);

                if (callback is not null)
                {
                    callback(nbLoaded, total);
                }
            }
        }

        /// <summary>
        /// Loads in two passes: entity prefabs first, then the visual asset that each prefab's
        /// IEntity names, so the visuals are ready alongside the entities. Progress moves by
        /// percentRatio only at the end.
        /// </summary>
        private IEnumerator LoadEntities(float percentRatio)
        {
            List<AssetPath> assetToLoad = new List<AssetPath>();
            var entityEntries = GameEngine.Module<IEntityModule>().GetAllEntityEntry();
            
            foreach (var encounter in entityEntries)
            {
                if (encounter != null && encounter.Path != null)
                {
                    assetToLoad.Add(encounter.Path);
                }
            }

            // With no paths the callback never fires, so done must start true or the wait below
            // would never end.
            bool done = assetToLoad.Count == 0;
            List<IAssetRequest<UnityEngine.Object>> loaded = new List<IAssetRequest<UnityEngine.Object>>();
            Action<int, int> callback = (nbLoaded, nbTotal) => { done = (nbLoaded == nbTotal); };
            // Runs as a separate coroutine; this one polls done each frame until the callback
            // reports nbLoaded equal to nbTotal.
            GameEngine.CoroutineRunner(LoadAssetPaths(assetToLoad, callback, loaded));

            while (done == false)
                yield return null;

            done = false;
            assetToLoad.Clear();

            //On load visual as long as we load the entity object. (avoid null effect.) 
            foreach (var entityRequest in loaded)
            {
                // Each entity asset is treated as a GameObject carrying an IEntity component;
                // visual paths with an empty asset name are skipped.
                var obj = entityRequest.Asset as UnityEngine.GameObject;
                var entity = obj.GetComponent<IEntity>();
                var vap = entity.VisualAssetPath;
                if (vap != null && !string.IsNullOrEmpty(vap.AssetName))
                {
                    assetToLoad.Add(vap);
                }
            }
            
            // Prefab requests move into assetLoaded so Unload releases them; loaded is cleared so
            // the second pass can reuse it.
            this.assetLoaded.AddRange(loaded);
            loaded.Clear();
            
            // Same empty-list guard as in the first pass.
            done = assetToLoad.Count == 0;
            GameEngine.CoroutineRunner(LoadAssetPaths(assetToLoad, callback, loaded));

            while (!done)
                yield return null;

            this.assetLoaded.AddRange(loaded);
            loaded.Clear();
            // Example: after the tiles finish at 0.25, this makes 0.5; the setter also raises
            // OnLoadProgress.
            CurrentLoadingProgress += percentRatio;
            yield return null;
        }

        /// <summary>
        /// Setting it stores the value and raises OnLoadProgress in one step.
        /// </summary>
        private float CurrentLoadingProgress
        {
            set
            {
                currentLoadingProgress = value;
                OnLoadProgress(currentLoadingProgress);
            }
            get => currentLoadingProgress;
        }

        /// <summary>
        /// Builds a new list of the board scene's root objects on each access; the scene is the one
        /// captured by OnSceneLoaded.
        /// </summary>
        public List<GameObject> SceneRootGameObjects
        {
            get
            {
                var list = new List<GameObject>();
                boardGameScene.GetRootGameObjects(list);
                return list;
            }
        }
    }
}
