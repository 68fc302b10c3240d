using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Misc
{
    /// <summary>
    /// The debug console's key chord, and the dev console and server URL panel that the launcher's
    /// debug UI would make from their prefabs.
    /// </summary>
    public class ConsoleTests : TestGame
    {
        private const string DevConsolePrefab = @"{""$type"": ""GameObject"", ""name"": ""DevConsole"",
  ""components"": [{""$type"": ""Canvas""}, {""$type"": ""DevConsole"", ""mainContainer"": {""$ref"": ""Main""}, ""deleteSaveGameText"": {""$ref"": ""Main/Delete""}}],
  ""children"": [{""name"": ""Main"", ""active"": false, ""children"": [{""name"": ""Delete"", ""components"": [{""$type"": ""Text""}]},
    {""name"": ""Server"", ""components"": [{""$type"": ""DevConsoleServerUrl"", ""dropDown"": {""$ref"": ""Main/Server/Environment""}, ""textUrl"": {""$ref"": ""Main/Server/Url""}}],
     ""children"": [{""name"": ""Environment"", ""components"": [{""$type"": ""Dropdown"", ""m_Options"": [{""m_Text"": """"}, {""m_Text"": ""dev""}, {""m_Text"": ""qa""}]}]},
       {""name"": ""Url"", ""components"": [{""$type"": ""Text""}]}]}]}]}";

        private readonly TextWriter console = Console.Out;
        private readonly StringWriter log = new StringWriter();

        public override void Dispose()
        {
            Console.SetOut(console);
            base.Dispose();
        }

        private int Activations()
        {
            return Regex.Matches(log.ToString(), "DebugConsole: activated").Count;
        }

        private static void PressShiftD()
        {
            Input.SimulateKeyDown(KeyCode.LeftShift);
            Input.SimulateKeyDown(KeyCode.D);
            EngineLoop.RunFrame();
        }

        [Fact]
        public void ShiftDOpensTheDebugConsole_NotAgainWithinASecond()
        {
            new GameObject("DebugConsole").AddComponent<GameDebugConsole>();
            Console.SetOut(log);

            Input.SimulateKeyDown(KeyCode.D);
            EngineLoop.RunFrame();
            Assert.Equal(0, Activations());
            PressShiftD();
            Assert.Equal(1, Activations());
            PressShiftD();
            Assert.Equal(1, Activations());

            EngineLoop.RunFrames(30);
            PressShiftD();
            Assert.Equal(2, Activations());
        }

        [Fact]
        public void TheDevConsoleStartsTheEngineAtOnce_ItsServerPanelShowsTheEnvironmentsUrl()
        {
            WriteResource("DevConsole", DevConsolePrefab);
            GameObject instance = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("DevConsole"));
            Assert.False(instance.GetComponent<Canvas>().enabled);
            bool started = false;

            instance.GetComponent<DevConsole>().Initialize(() => started = true);
            Assert.True(started);
            Assert.True(instance.transform.Find("Main").gameObject.activeSelf);
            DevConsoleServerUrl server = instance.GetComponentInChildren<DevConsoleServerUrl>();
            string chosen = null;
            server.Init("qa", (url, environment) => chosen = url + " " + environment);
            Assert.Equal(2, instance.GetComponentInChildren<Dropdown>().value);
            Assert.Equal("http://qa-assets.example/00000000-0000-0000-0000-000000000000/qa", instance.transform.Find("Main/Server/Url").GetComponent<Text>().text);

            server.OnEnvironmentSelected(0);
            Assert.Equal("localhost:8000 ", chosen);
            Assert.Equal("localhost:8000", instance.transform.Find("Main/Server/Url").GetComponent<Text>().text);
            EngineLoop.RunFrame();
            Assert.False(instance);
        }
    }
}
