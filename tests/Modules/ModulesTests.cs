using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using Core.Config;
using Core.DataTypes;
using Core.Interface;
using Modules.AlbeTiaInput;
using Modules.Camera;
using Modules.Pool;
using Modules.Sound;
using Modules.Vfx;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Tests.Modules
{
    using Xunit;

    /// <summary>
    /// The sound, vfx, camera and input modules, loading their configs from a bundle written to a
    /// temp StreamingAssets, as GameEngine builds and initializes them.
    /// </summary>
    public class ModulesTests : IDisposable
    {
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

        private readonly string root;
        private readonly CoroutineComponent runner;
        private readonly GameEngine engine;

        public ModulesTests()
        {
            EngineLoop.Reset();
            root = Path.Combine(Path.GetTempPath(), "modules-" + Guid.NewGuid().ToString("N"));
            Application.SetStreamingAssetsPath(Path.Combine(root, "StreamingAssets"));
            Application.SetPersistentDataPath(Path.Combine(root, "persistent"));
            string source = Directory.CreateDirectory(Path.Combine(root, "StreamingAssets", "StandaloneLinux64")).FullName;
            File.WriteAllText(Path.Combine(source, "versioning.ab"), "1.0");
            File.WriteAllText(Path.Combine(source, "1.0"), "{\"$bundle\": {\"AssetBundleManifest\": {\"$type\": \"AssetBundleManifest\", \"bundles\": [\"modules\"]}}}");
            File.WriteAllText(Path.Combine(source, "modules"), Bundle);
            string hash = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(Path.Combine(source, "modules"))));
            File.WriteAllText(Path.Combine(source, "1.0_checksum"), "{\"database\": [{\"fileName\": \"modules\", \"hash\": \"" + hash + "\"}]}");

            AppConfig config = new AppConfig("version=1.0");
            engine = new GameEngine();
            runner = GameObject.Find("GameEngine").GetComponent<CoroutineComponent>();
            var assetBundleModule = new AssetBundleModule(a => GameEngine.CoroutineRunner(a), config.AssetBundleSource, config.AssetBundleVersion);
            Run(assetBundleModule.Initialize());
            typeof(GameEngine).GetProperty("AssetBundleModule").SetValue(null, assetBundleModule);
        }

        public void Dispose()
        {
            engine.Dispose();
            EngineLoop.Reset();
            Directory.Delete(root, true);
        }

        private static AssetPath Asset(string asset)
        {
            return JsonUtility.FromJson<AssetPath>("{\"assetBundle\": \"modules\", \"assetName\": \"" + asset + "\"}");
        }

        private T Add<T>(T module) where T : IBaseModule
        {
            var modules = (Dictionary<Type, IBaseModule>)typeof(GameEngine).GetField("modules", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            modules.Add(typeof(T), module);
            Run(module.Initialize());
            return module;
        }

        private void Run(object routine)
        {
            bool done = false;
            runner.StartCoroutine(Wrap(routine, () => done = true));
            Assert.True(EngineLoop.RunUntil(() => done, 300));
        }

        private static IEnumerator Wrap(object routine, Action done)
        {
            yield return routine;
            done();
        }

        [Fact]
        public void SoundWithFadeTakesTheGroupVolumeAndCompletesAfterItsClip()
        {
            ISoundModule sound = Add<ISoundModule>(new SoundModule(Asset("SoundConfig")));
            bool completed = false;

            SoundObject music = sound.PlaySound(new SoundId("MUSIC_Test"), new SoundArguments() { fadeDuration = 0.2f });
            music.OnSoundComplete = () => completed = true;
            Assert.True(EngineLoop.RunUntil(() => music.IsInit, 10));
            float start = Time.time;
            Assert.Equal(1f, music.ClipDuration);

            // As AudioPanel.SetVolumeForGroup applies a slider.
            sound.SetVolumeModifier(ESoundType.Music, 40);
            sound.UpdatePlayingSounds();
            EngineLoop.RunFrames(10);
            Assert.Equal(0.4f, music.GetComponent<AudioSource>().volume, 3);
            Assert.False(completed);

            Assert.True(EngineLoop.RunUntil(() => completed, 60));
            Assert.InRange(Time.time - start, 0.95f, 1.1f);
        }

        [Fact]
        public void PooledVfxIsHandedBackOnDisposeAndReused()
        {
            Add<IPoolModule>(new PoolModule());
            IVfxModule vfxModule = Add<IVfxModule>(new VfxModule(Asset("VfxConfig")));
            var id = new GenericId("FX_Test");
            Run(vfxModule.PrepareVfxPool(id, 1));

            VfxObject first = vfxModule.SpawnVfx(new Vector3(1f, 0f, 2f), id);
            Assert.True(EngineLoop.RunUntil(() => first.transform.childCount == 1, 10));
            GameObject content = first.transform.GetChild(0).gameObject;
            bool done = false;
            first.OnVfxDone += () => done = true;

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
            Assert.True(input.IsInputUsed(InputRef.EndPhase));
            EngineLoop.RunFrame();
            Assert.False(input.IsInputUsed(InputRef.EndPhase));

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
