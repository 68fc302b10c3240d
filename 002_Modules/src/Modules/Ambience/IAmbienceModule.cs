/*
 * Ambience module that applies an ambience by string id, returns the current one, keeps registered
 * background materials and lights, and is IDisposable.
 */
using Core.Interface;
using System;
using UnityEngine;

namespace Modules.Ambience
{
    public interface IAmbienceModule : IBaseModule, IDisposable
    {
        AmbienceInfo ApplyAmbience(string id);

        AmbienceInfo GetCurrentAmbience();

        void RegisterBackground(Material material);

        void RegisterLight(Light light);

        void UnregisterLight(Light light);

        float GetInterpolationTime();
    }

}
