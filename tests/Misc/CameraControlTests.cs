using Core.Interface;
using Modules.Camera;
using Tests.Quest;
using UnityEngine;
using Xunit;

namespace Tests.Misc
{
    /// <summary>
    /// The player's camera keys on the board of Quest_01, as the shipped input module binds
    /// them: the rig's CameraController moves, rotates and zooms the view in the hero phase.
    /// </summary>
    public class CameraControlTests : QuestGame
    {
        private static void Press(KeyCode key)
        {
            DeviceEvents.Handle("key " + key);
            EngineLoop.RunFrames(30);
        }

        [Fact]
        public void InTheHeroPhaseTheKeysMoveTheCameraForwardRotateItAndZoomInAndOut()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            ICameraModule camera = GameEngine.Module<ICameraModule>();
            // The pointer rests mid-screen, away from the edges that scroll the camera.
            Input.SimulateMouseDown(0, new Vector3(960f, 540f, 0f));
            EngineLoop.RunFrames(30);
            Vector3 start = camera.PivotPosition;
            float angle = Object.FindObjectOfType<GameCamera>().Rotation.eulerAngles.y;

            Press(KeyCode.W);
            Assert.NotEqual(start, camera.PivotPosition);

            Press(KeyCode.Q);
            Assert.NotEqual(angle, Object.FindObjectOfType<GameCamera>().Rotation.eulerAngles.y);

            // The zoom keys beside the scroll wheel's two directions.
            float zoom = camera.CurrentZoom;
            Press(KeyCode.R);
            Assert.True(camera.CurrentZoom > zoom);
            zoom = camera.CurrentZoom;
            Press(KeyCode.F);
            Assert.True(camera.CurrentZoom < zoom);
            AssertNoError();
        }
    }
}
