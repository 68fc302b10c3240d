/*
 * Base for modules that load their configuration asynchronously. The constructor takes the
 * engine's asset bundle module and coroutine runner, Initialize runs the subclass's
 * Initialize_Internal on that runner, and Dispose unloads every request registered through
 * AddManagedRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

public abstract class BaseModule : IBaseModule, IDisposable
{
    protected  AssetPath                moduleConfigPath;
    private List<IRequest> assetBundleRequest;

    protected abstract System.Collections.IEnumerator                   Initialize_Internal();

    protected BaseModule(AssetPath moduleConfigPath) 
    { 
        // Both are read once here, so GameEngine must have them set before any module is
        // constructed.
        AssetBundleModule = GameEngine.AssetBundleModule;
        CoroutineRunner = GameEngine.CoroutineRunner;
        assetBundleRequest = new List<IRequest>();

        this.moduleConfigPath = moduleConfigPath;
    }

    protected IAssetBundleModule AssetBundleModule { get; private set; }
    protected CoroutineRunner CoroutineRunner { get; set; }

    protected void AddManagedRequest(IRequest request)
    {
        assetBundleRequest.Add(request);
    }

    public virtual void Dispose()
    {
        foreach(var request in assetBundleRequest)
        {
            request.Unload();
        }

        assetBundleRequest.Clear();
        // Once this is null, a second Dispose or a later AddManagedRequest throws
        // NullReferenceException.
        assetBundleRequest = null;

        AssetBundleModule = null;

        CoroutineRunner = null;
    }

    protected Coroutine StartCoroutine(IEnumerator coroutine) {
        return CoroutineRunner.Invoke(coroutine);
    }

    public Coroutine Initialize()
    {
        return StartCoroutine(Initialize_Internal());
    }
}
