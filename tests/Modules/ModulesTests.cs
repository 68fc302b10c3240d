/*
 * Each test gets a fresh engine built from one JSON bundle of configs and assets, since xUnit
 * makes a new instance per test. The constructor writes the bundle, starts the engine and
 * initializes the asset bundle module, in that order. A test then adds the one module it checks
 * with Add, gives it a config loaded by name through Asset, and steps it frame by frame through
 * EngineLoop.
 */
using Core.DataTypes;
using Core.Interface;
using Modules.AlbeTiaInput;
using Modules.Camera;
using Modules.Pool;
using Modules.Sound;
using Modules.Vfx;
using UnityEngine;
using Xunit;

namespace Tests.Modules
{
    /// <summary>
    /// The sound, vfx, camera and input modules, loading their configs from a bundle written to a
    /// temp StreamingAssets, as GameEngine builds and initializes them.
    /// </summary>
    public class ModulesTests : TestGame
    {
        /// <summary>
        /// Asset references name the bundle "modules", the name passed to the base constructor. The
        /// clip's length of 1.0 is the duration the sound test expects. autoPool is off, so the vfx
        /// test prepares its pool itself. The input groups bind Space to EndPhase and both W and
        /// UpArrow to MoveCameraUp, with W translated to Z for AZERTY.
        /// </summary>
        private const string Bundle = @"{""$bundle"": {
  ""SoundConfig"": {""$type"": ""SoundModuleConfig"", ""sounds"": [
    {""id"": ""MUSIC_Test"", ""type"": ""Music"", ""clip"": {""assetBundle"": ""modules"", ""assetName"": ""TestClip""}}]},
  ""TestClip"": {""$type"": ""AudioClip"", ""length"": 1.0},
  ""VfxConfig"": {""$type"": ""VfxModuleConfig"", ""vfxDatabase"": {""assetBundle"": ""modules"", ""assetName"": ""VfxDatabase""}, ""autoPool"": false},
  ""VfxDatabase"": {""$type"": ""VfxDatabase"", ""vfxdatas"": [
    {""id"": ""FX_Test"", ""prefab"": {""assetBundle"": ""modules"", ""assetName"": ""FX_Test""}, ""duration"": 0.5}]},
  ""FX_Test"": {""$type"": ""GameObject"", ""name"": ""FX_Test""},
  ""CameraConfig"": {""$type"": ""CameraModuleConfig"", ""cameraPrefab"": {""assetBundle"": ""modules"", ""assetName"": ""CameraRig""}, ""planeConfig"": {}, ""shakes"": []},
  ""CameraRig"": {""$type"": ""GameObject"", ""name"": ""CameraRig"",
    ""components"": [{""$type"": ""GameCamera"", ""holder"": {""$ref"": ""Holder""}, ""support"": {""$ref"": ""Holder/Support""}, ""gameCamera"": {""$ref"": ""Holder/Support/Camera""}}],
    ""children"": [{""name"": ""Holder"", ""children"": [{""name"": ""Support"", ""children"": [{""name"": ""Camera"", ""tag"": ""MainCamera"", ""components"": [{""$type"": ""Camera""}]}]}]}]},
  ""InputConfig"": {""$type"": ""InputModuleConfig"", ""scrollWheelAxisName"": ""Mouse ScrollWheel"", ""inputLockImmunity"": [], ""groups"": [
    {""id"": ""EndPhase"", ""linkedInput"": [{""entryType"": ""keyboardMouse"", ""keyCode"": ""Space""}]},
    {""id"": ""MoveCameraUp"", ""linkedInput"": [{""entryType"": ""keyboardMouse"", ""keyCode"": ""W""}, {""entryType"": ""keyboardMouse"", ""keyCode"": ""UpArrow""}]}]},
  ""InputTranslations"": {""$type"": ""InputTranslationsConfig"", ""translations"": [{""id"": ""MoveCameraUp"", ""qwertyKey"": ""W"", ""azertyKey"": ""Z""}]}
}}";

        public ModulesTests() : base("modules")
        {
            WriteSource(Bundle);
            StartEngine();
            // Initialized last, once the bundle file and the engine exist.
            Run(GameEngine.AssetBundleModule.Initialize());
        }

        [Fact]
        public void SoundWithFadeTakesTheGroupVolumeAndCompletesAfterItsClip()
        {
            ISoundModule sound = Add<ISoundModule>(new SoundModule(Asset("SoundConfig")));
            bool completed = false;

            SoundObject music = sound.PlaySound(new SoundId("MUSIC_Test"), new SoundArguments() { fadeDuration = 0.2f });
            music.OnSoundComplete = () => completed = true;
            // PlaySound hands back the sound object before it is ready; the test waits up to 10
            // frames for IsInit and times the clip from there.
            Assert.True(EngineLoop.RunUntil(() => music.IsInit, 10));
            float start = Time.time;
            Assert.Equal(1f, music.ClipDuration);

            // As AudioPanel.SetVolumeForGroup applies a slider.
            sound.SetVolumeModifier(ESoundType.Music, 40);
            sound.UpdatePlayingSounds();
            EngineLoop.RunFrames(10);
            // A modifier of 40 shows up as an AudioSource volume of 0.4, compared to three
            // decimals.
            Assert.Equal(0.4f, music.GetComponent<AudioSource>().volume, 3);
            Assert.False(completed);

            Assert.True(EngineLoop.RunUntil(() => completed, 60));
            // With a clip of 1.0 s, completion must come between 0.95 and 1.1 s after init, a
            // margin for frame steps.
            Assert.InRange(Time.time - start, 0.95f, 1.1f);
        }

        [Fact]
        public void PooledVfxIsHandedBackOnDisposeAndReused()
        {
            Add<IPoolModule>(new PoolModule());
            IVfxModule vfxModule = Add<IVfxModule>(new VfxModule(Asset("VfxConfig")));
            var id = new GenericId("FX_Test");
            // One instance is pooled up front, so the second spawn below can only get the same
            // content back.
            Run(vfxModule.PrepareVfxPool(id, 1));

            VfxObject first = vfxModule.SpawnVfx(new Vector3(1f, 0f, 2f), id);
            // The prefab's content arrives as the VfxObject's child on a later frame.
            Assert.True(EngineLoop.RunUntil(() => first.transform.childCount == 1, 10));
            GameObject content = first.transform.GetChild(0).gameObject;
            bool done = false;
            first.OnVfxDone += () => done = true;

            // Dispose(true) raises OnVfxDone at once and deactivates the content instead of
            // destroying it, which leaves it for reuse.
            first.Dispose(true);
            Assert.True(done);
            Assert.False(content.activeSelf);

            VfxObject second = vfxModule.SpawnVfx(Vector3.zero, id);
            Assert.True(EngineLoop.RunUntil(() => second.transform.childCount == 1, 10));
            Assert.Same(content, second.transform.GetChild(0).gameObject);
        }

        [Fact]
        public void FocusContextMovesTheCameraToItsPositionOverFrames()
        {
            ICameraModule camera = Add<ICameraModule>(new CameraModule(Asset("CameraConfig")));
            var target = new Vector3(5f, 0f, 5f);

            Coroutine focus = camera.SetPositionContext(new CameraPositionContext(false, target, 7f));
            EngineLoop.RunFrame();
            float distance = Vector3.Distance(camera.PivotPosition, target);
            // For a target at (5, 0, 5), about 7.07 from the origin, one frame must leave the
            // pivot between 0.5 and about 6.57 away from it: moved, but not yet arrived.
            Assert.InRange(distance, 0.5f, Vector3.Distance(Vector3.zero, target) - 0.5f);

            Run(focus);
            Assert.True(Vector3.Distance(camera.PivotPosition, target) <= 0.02f);
        }

        [Fact]
        public void EndPhaseKeyIsUsedOnItsFrame_AzertyRemapsTranslatedKeys()
        {
            IInputModule input = Add<IInputModule>(new InputModule(Asset("InputConfig"), Asset("InputTranslations")));

            Input.SimulateKeyDown(KeyCode.Space);
            EngineLoop.RunFrame();
            // The key counts as used only on the frame it goes down; the next frame reads false.
            Assert.True(input.IsInputUsed(InputRef.EndPhase));
            EngineLoop.RunFrame();
            Assert.False(input.IsInputUsed(InputRef.EndPhase));

            // Passing false switches to AZERTY. The translated Z now moves the camera up and W no
            // longer does, while UpArrow, which has no translation, still does.
            input.SwitchKeyboardQwertyAzerty(false);
            Input.SimulateKeyDown(KeyCode.Z);
            EngineLoop.RunFrame();
            Assert.True(input.IsInputUsed(InputRef.MoveCameraUp));
            Input.SimulateKeyDown(KeyCode.W);
            EngineLoop.RunFrame();
            Assert.False(input.IsInputUsed(InputRef.MoveCameraUp));
            Input.SimulateKeyDown(KeyCode.UpArrow);
            EngineLoop.RunFrame();
            Assert.True(input.IsInputUsed(InputRef.MoveCameraUp));
        }
    }
}
