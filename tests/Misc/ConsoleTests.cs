/*
 * Two test classes. One drives the shipped debug console with key events and reads the result from
 * the text dump that DeviceEvents.Screen returns. The other builds a dev console from a JSON
 * prefab written as a resource, then calls its setup methods directly with no key input.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Misc
{
    /// <summary>
    /// The debug console of the first scene, opened with its key chord from the Player's start
    /// behind Steam.
    /// </summary>
    public class ConsoleTests : ShippedGame
    {
        /// <summary>
        /// GameObject.Find only returns active objects, so a null here means the console is not
        /// showing.
        /// </summary>
        private const string Console = "DebugConsole/Console";

        [Fact]
        public void ShiftDShowsTheConsoleWithTheLogsLastLines_NotClosedAgainWithinASecond()
        {
            StartToTheMainMenu();
            // D without Shift must not open the console; one frame lets the key event be processed
            // first.
            DeviceEvents.Handle("key D");
            EngineLoop.RunFrame();
            Assert.Null(GameObject.Find(Console));

            DeviceEvents.Handle("key LeftShift+D");
            EngineLoop.RunFrame();
            string screen = DeviceEvents.Screen();
            // The dump shows a name, then indented children with their text in quotes, so this
            // matches the start of the log's text.
            Assert.Contains("Console\n  Log \"", screen);
            Assert.Contains("Profile Name : Tester", screen);
            // Lines logged while it is open show at once; past twenty lines the oldest go.
            for (int i = 0; i < 20; i++)
            {
                Debug.LogWarning("line " + i);
            }
            screen = DeviceEvents.Screen();
            Assert.Contains("Log \"Warning: line 0\n", screen);
            Assert.Contains("Warning: line 19\"", screen);
            Assert.DoesNotContain("Profile Name", screen);

            // A second chord on the very next frame leaves the console open; after 30 more frames
            // the same chord closes it.
            DeviceEvents.Handle("key LeftShift+D");
            EngineLoop.RunFrame();
            Assert.NotNull(GameObject.Find(Console));
            EngineLoop.RunFrames(30);
            DeviceEvents.Handle("key LeftShift+D");
            EngineLoop.RunFrame();
            Assert.Null(GameObject.Find(Console));
            AssertNoError();
        }
    }

    /// <summary>
    /// The dev console and server URL panel that the launcher's debug UI would make from their
    /// prefabs.
    /// </summary>
    public class DevConsoleTests : TestGame
    {
        /// <summary>
        /// The DevConsole and DevConsoleServerUrl fields point at children by path through $ref.
        /// Main starts inactive, and the dropdown's three options are an empty one, dev and qa, so
        /// qa is index 2.
        /// </summary>
        private const string DevConsolePrefab = @"{""$type"": ""GameObject"", ""name"": ""DevConsole"",
  ""components"": [{""$type"": ""Canvas""}, {""$type"": ""DevConsole"", ""mainContainer"": {""$ref"": ""Main""}, ""deleteSaveGameText"": {""$ref"": ""Main/Delete""}}],
  ""children"": [{""name"": ""Main"", ""active"": false, ""children"": [{""name"": ""Delete"", ""components"": [{""$type"": ""Text""}]},
    {""name"": ""Server"", ""components"": [{""$type"": ""DevConsoleServerUrl"", ""dropDown"": {""$ref"": ""Main/Server/Environment""}, ""textUrl"": {""$ref"": ""Main/Server/Url""}}],
     ""children"": [{""name"": ""Environment"", ""components"": [{""$type"": ""Dropdown"", ""m_Options"": [{""m_Text"": """"}, {""m_Text"": ""dev""}, {""m_Text"": ""qa""}]}]},
       {""name"": ""Url"", ""components"": [{""$type"": ""Text""}]}]}]}]}";

        [Fact]
        public void TheDevConsoleStartsTheEngineAtOnce_ItsServerPanelShowsTheEnvironmentsUrl()
        {
            WriteResource("DevConsole", DevConsolePrefab);
            GameObject instance = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("DevConsole"));
            Assert.False(instance.GetComponent<Canvas>().enabled);
            bool started = false;

            // No frame runs between these lines, so Initialize calls its callback and activates
            // Main synchronously.
            instance.GetComponent<DevConsole>().Initialize(() => started = true);
            Assert.True(started);
            Assert.True(instance.transform.Find("Main").gameObject.activeSelf);
            DevConsoleServerUrl server = instance.GetComponentInChildren<DevConsoleServerUrl>();
            string chosen = null;
            server.Init("qa", (url, environment) => chosen = url + " " + environment);
            Assert.Equal(2, instance.GetComponentInChildren<Dropdown>().value);
            Assert.Equal("http://qa-assets.example/00000000-0000-0000-0000-000000000000/qa", instance.transform.Find("Main/Server/Url").GetComponent<Text>().text);

            server.OnEnvironmentSelected(0);
            // Index 0 is the empty option: it reports localhost:8000 with an empty environment,
            // hence the trailing space from the joining lambda.
            Assert.Equal("localhost:8000 ", chosen);
            Assert.Equal("localhost:8000", instance.transform.Find("Main/Server/Url").GetComponent<Text>().text);
            EngineLoop.RunFrame();
            // After one frame the instance is destroyed, and a destroyed UnityEngine.Object
            // converts to false.
            Assert.False(instance);
        }
    }
}
