/*
 * Drives MonoBehaviours frame by frame through EngineLoop. A Single scene load must keep the
 * CursorLockInScreen object and drop a plain one, and a MapPathLine animation must not progress
 * while timeScale is 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Engine
{
    /// <summary>
    /// MonoBehaviour messages, coroutines and scenes as the game's scripts rely on them.
    /// </summary>
    public class LifecycleTests : TestGame
    {
        [Fact]
        public void CursorLockInScreen_StartKeepsItThroughASceneLoad()
        {
            GameObject cursor = new GameObject("Cursor");
            cursor.AddComponent<CursorLockInScreen>();
            GameObject other = new GameObject("Other");
            // One frame lets Start run before the load.
            EngineLoop.RunFrame();

            AsyncOperation load = SceneManager.LoadSceneAsync("MainMenu", LoadSceneMode.Single);
            EngineLoop.RunUntil(() => load.isDone, 5);

            // Unity's overloaded == reports a destroyed object as null, so the cursor survived the
            // load and the plain object did not.
            Assert.True(cursor != null);
            Assert.True(other == null);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void MapPathLine_AnimationWaitsScaledTime()
        {
            Transform start = new GameObject("Start").transform;
            Transform parent = new GameObject("Parent").transform;
            parent.position = new Vector3(4f, 0f, 0f);
            Transform end = new GameObject("End").transform;
            // With worldPositionStays false, the end sits at (4, 3, 0), 5 units from the start at
            // the origin.
            end.SetParent(parent, false);
            end.localPosition = new Vector3(0f, 3f, 0f);
            GameObject go = new GameObject("Line", typeof(LineRenderer));
            MapPathLine line = go.AddComponent<MapPathLine>();
            bool finished = false;
            line.OnAnimationFinish += l => finished = true;

            line.Init(start, end, true);
            Time.timeScale = 0f;
            // 300 frames at timeScale 0 must not finish the animation, so its waits use scaled
            // time.
            EngineLoop.RunFrames(300);
            Assert.False(finished);
            Time.timeScale = 1f;

            // Distance 5 at width 1: 6 steps of 0.5 s, 90 frames at 30 frames a second.
            Assert.True(EngineLoop.RunUntil(() => finished, 100));
            Assert.InRange(Time.frameCount, 389, 391);
        }
    }
}
