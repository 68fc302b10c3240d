/*
 * Loader contract with Load and Unload, events for load start, float progress and completion, and
 * the scene's root objects.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Torrotor.Framework.AssetBundle;

public interface ILoader
{
    void Load();
    void Unload();

    event Action OnLoadStart;
    event Action OnLoadComplete;
    event Action<float> OnLoadProgress;

    List<GameObject> SceneRootGameObjects { get; }
}
