using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Engine
{
    /// <summary>
    /// A prefab read from Assets/Resources and instantiated keeps the references inside its tree: the
    /// LoadingScreen's Awake subscribes to the copy's TriggerAnimationEvent, whose animator sends
    /// OutroDone when the Outro state's clip ends.
    /// </summary>
    public class PrefabTests : IDisposable
    {
        private readonly string assets = Path.Combine(Path.GetTempPath(), "enginecore-" + Guid.NewGuid().ToString("N"));

        private const string Prefab = @"{
  ""$type"": ""GameObject"", ""name"": ""LoadingScreen"",
  ""components"": [
    {""$type"": ""LoadingScreen"", ""progressLabel"": {""$ref"": ""Label""}, ""progressFadeGroup"": [{""$ref"": ""Label""}],
     ""animator"": {""$ref"": ""Anim""}}],
  ""children"": [
    {""name"": ""Label"", ""components"": [{""$type"": ""Text""}]},
    {""name"": ""Anim"", ""components"": [
      {""$type"": ""Animator"", ""controller"": ""LoadingScreenController""},
      {""$type"": ""TriggerAnimationEvent""}]}]
}";

        private const string Controller = @"{
  ""$type"": ""RuntimeAnimatorController"",
  ""states"": [
    {""name"": ""Idle"", ""loop"": true},
    {""name"": ""Intro"", ""length"": 0.5, ""next"": ""Idle""},
    {""name"": ""Outro"", ""length"": 1, ""next"": ""Idle"",
     ""events"": [{""time"": 1, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""OutroDone""}]}],
  ""transitions"": [{""trigger"": ""Intro"", ""to"": ""Intro""}, {""trigger"": ""Outro"", ""to"": ""Outro""}]
}";

        public PrefabTests()
        {
            EngineLoop.Reset();
            Directory.CreateDirectory(Path.Combine(assets, "Resources"));
            File.WriteAllText(Path.Combine(assets, "Resources", "LoadingScreen.json"), Prefab);
            File.WriteAllText(Path.Combine(assets, "Resources", "LoadingScreenController.json"), Controller);
            Application.SetDataPath(assets);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            Application.SetDataPath(null);
            Directory.Delete(assets, true);
        }

        [Fact]
        public void InstantiatedLoadingScreen_HideCallsBackWhenOutroEnds()
        {
            GameObject prefab = Resources.Load<GameObject>("LoadingScreen");
            LoadingScreen screen = UnityEngine.Object.Instantiate(prefab).GetComponent<LoadingScreen>();
            EngineLoop.RunFrames(2);
            bool hidden = false;

            screen.Hide(() => hidden = true);

            Assert.True(EngineLoop.RunUntil(() => hidden, 60));
            Assert.InRange(Time.frameCount, 30, 34);
            Assert.Equal("0%", screen.transform.Find("Label").GetComponent<UnityEngine.UI.Text>().text);
        }
    }
}
