using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

namespace Tests.Engine
{
    /// <summary>
    /// The shipped LoadingScreen prefab, read from Assets/Resources and instantiated, keeps the
    /// references inside its tree: its Awake subscribes to the copy's TriggerAnimationEvent, whose
    /// animator sends OutroDone when the Outro state's clip ends, and Hide calls back then.
    /// </summary>
    public class PrefabTests : TestGame
    {
        public PrefabTests()
        {
            Application.SetDataPath(AssetsFolder());
        }

        [Fact]
        public void InstantiatedLoadingScreen_HideCallsBackWhenOutroEnds()
        {
            GameObject prefab = Resources.Load<GameObject>("LoadingScreen");
            LoadingScreen screen = Object.Instantiate(prefab).GetComponent<LoadingScreen>();
            EngineLoop.RunFrames(30);
            bool hidden = false;

            screen.Hide(() => hidden = true);
            EngineLoop.RunFrame();

            Assert.False(hidden);
            Assert.True(EngineLoop.RunUntil(() => hidden, 60));
        }

        private static string AssetsFolder([CallerFilePath] string testFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(testFile), "..", "..", "Assets");
        }
    }
}
