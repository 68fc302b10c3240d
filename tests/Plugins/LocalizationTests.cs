using System;
using System.Collections.Generic;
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
    using Assert = Xunit.Assert;

    public class LocalizationTests : IDisposable
    {
        public LocalizationTests()
        {
            EngineLoop.Reset();
            Application.SetDataPath(AssetsFolder());
        }

        public void Dispose()
        {
            LocalizationManager.CurrentLanguage = "English";
            EngineLoop.Reset();
        }

        [Fact]
        public void ObjectivePanelShowsTheQuestTitleInTheCurrentLanguage()
        {
            Type engineType = typeof(BaseModule).Assembly.GetType("GameEngine");
            Activator.CreateInstance(engineType, true);
            var modules = (Dictionary<Type, IBaseModule>)engineType.GetField("modules", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            modules.Add(typeof(IGameSessionModule), new GameSessionModule(new AssetPath()));
            var title = new GameObject("Title", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(Localize));
            var panel = new GameObject("Objectives", typeof(RectTransform)).AddComponent<ObjectivePanel>();
            typeof(ObjectivePanel).GetField("title", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, title.GetComponent<TextMeshProUGUI>());
            LocalizationManager.CurrentLanguage = "English";

            panel.Init(new ObjectivePanelModel("MapScreen/Quest/Tutorial/Title_ID"));
            Assert.Equal("Tutorial", title.GetComponent<TextMeshProUGUI>().text);

            LocalizationManager.CurrentLanguage = "French";
            Assert.Equal("Tutoriel", title.GetComponent<TextMeshProUGUI>().text);
        }

        private static string AssetsFolder([CallerFilePath] string testFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(testFile), "..", "..", "Assets");
        }
    }
}
