using Core.Interface;
using Modules.AlbeTiaInput;
using Modules.Camera;
using UnityEngine;
using Xunit;

namespace Tests.Misc
{
    /// <summary>
    /// The player's camera controls: the camera rig's CameraController reading the input module's
    /// camera actions, and the camera module moving, rotating and zooming the rig for them.
    /// </summary>
    public class CameraControlTests : TestGame
    {
        private const string Bundle = @"{""$bundle"": {
  ""CameraConfig"": {""$type"": ""CameraModuleConfig"", ""cameraPrefab"": {""assetBundle"": ""camera"", ""assetName"": ""CameraRig""}, ""planeConfig"": {}, ""shakes"": []},
  ""CameraRig"": {""$type"": ""GameObject"", ""name"": ""CameraRig"",
    ""components"": [{""$type"": ""GameCamera"", ""holder"": {""$ref"": ""Holder""}, ""support"": {""$ref"": ""Holder/Support""}, ""gameCamera"": {""$ref"": ""Holder/Support/Camera""}}, {""$type"": ""CameraController""}],
    ""children"": [{""name"": ""Holder"", ""children"": [{""name"": ""Support"", ""children"": [{""name"": ""Camera"", ""tag"": ""MainCamera"", ""components"": [{""$type"": ""Camera""}]}]}]}]},
  ""InputConfig"": {""$type"": ""InputModuleConfig"", ""scrollWheelAxisName"": ""Mouse ScrollWheel"", ""inputLockImmunity"": [], ""groups"": [
    {""id"": ""MoveCameraUp"", ""linkedInput"": [{""entryType"": ""keyboardMouse"", ""keyCode"": ""W""}]},
    {""id"": ""RotateCameraLeft"", ""linkedInput"": [{""entryType"": ""keyboardMouse"", ""keyCode"": ""Q""}]},
    {""id"": ""CameraZoomIn"", ""linkedInput"": [{""entryType"": ""keyboardMouse"", ""keyCode"": ""E""}]}]},
  ""InputTranslations"": {""$type"": ""InputTranslationsConfig"", ""translations"": []}
}}";

        private readonly ICameraModule camera;

        public CameraControlTests() : base("camera")
        {
            WriteSource(Bundle);
            StartEngine();
            Run(GameEngine.AssetBundleModule.Initialize());
            Add<IInputModule>(new InputModule(Asset("InputConfig"), Asset("InputTranslations")));
            camera = Add<ICameraModule>(new CameraModule(Asset("CameraConfig")));
            // The pointer rests mid-screen, away from the edges that scroll the camera.
            Input.SimulateMouseDown(0, new Vector3(960f, 540f, 0f));
            EngineLoop.RunFrames(10);
        }

        private static void Press(KeyCode key)
        {
            Input.SimulateKeyDown(key);
            EngineLoop.RunFrames(30);
        }

        [Fact]
        public void KeysMoveTheCameraForwardRotateItAndZoom_UntilTheMovementIsLocked()
        {
            Vector3 start = camera.PivotPosition;
            EngineLoop.RunFrames(10);
            Assert.Equal(start, camera.PivotPosition);

            Press(KeyCode.W);
            Vector3 forward = Quaternion.Euler(0f, 315f, 0f) * new Vector3(0f, 0f, 0.25f);
            Assert.True(Vector3.Distance(start + forward, camera.PivotPosition) < 0.01f);

            Press(KeyCode.Q);
            Assert.InRange(Object.FindObjectOfType<GameCamera>().Rotation.eulerAngles.y, 44f, 46f);

            Press(KeyCode.E);
            Assert.InRange(camera.CurrentZoom, 0.05f, 0.1f);

            Vector3 moved = camera.PivotPosition;
            camera.ToggleAllCameraMovementLock(true);
            Press(KeyCode.W);
            Press(KeyCode.E);
            Assert.Equal(moved, camera.PivotPosition);
            Assert.InRange(camera.CurrentZoom, 0.05f, 0.1f);
        }
    }
}
