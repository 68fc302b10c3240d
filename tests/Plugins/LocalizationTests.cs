/*
 * Checks that an ObjectivePanel's title follows the current language: the test builds a
 * localizable title text, puts it into the panel's private title field by reflection, initialises
 * the panel with a term, then reads the text before and after switching language. Dispose sets
 * English back so a later test does not inherit French.
 */
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Core.Interface;
using I2.Loc;
using Modules.GameSession;
using TMPro;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using Xunit;

namespace Tests.Plugins
{
    public class LocalizationTests : TestGame
    {
        public LocalizationTests()
        {
            Application.SetDataPath(AssetsFolder());
        }

        public override void Dispose()
        {
            LocalizationManager.CurrentLanguage = "English";
            base.Dispose();
        }

        [Fact]
        public void ObjectivePanelShowsTheQuestTitleInTheCurrentLanguage()
        {
            StartEngine();
            Register<IGameSessionModule>(new GameSessionModule(new AssetPath()));
            var title = new GameObject("Title", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(Localize));
            var panel = new GameObject("Objectives", typeof(RectTransform)).AddComponent<ObjectivePanel>();
            // GetField returns null if the field is renamed, and SetValue then throws.
            typeof(ObjectivePanel).GetField("title", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, title.GetComponent<TextMeshProUGUI>());
            LocalizationManager.CurrentLanguage = "English";

            panel.Init(new ObjectivePanelModel("MapScreen/Quest/Tutorial/Title_ID"));
            Assert.Equal("Tutorial", title.GetComponent<TextMeshProUGUI>().text);

            LocalizationManager.CurrentLanguage = "French";
            // No second Init: the language change alone rewrites the text.
            Assert.Equal("Tutoriel", title.GetComponent<TextMeshProUGUI>().text);
        }

        private static string AssetsFolder([CallerFilePath] string testFile = "")
        {
            // For tests/Plugins/LocalizationTests.cs this climbs two folders to the repository
            // root, then enters Assets.
            return Path.Combine(Path.GetDirectoryName(testFile), "..", "..", "Assets");
        }
    }
}
