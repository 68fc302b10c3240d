using System.IO;
using System.Runtime.CompilerServices;
using Core.Enum;
using I2.Loc;
using UnityEngine;
using Xunit;

namespace Tests.Plugins
{
    public class LocalizationTests
    {
        [Fact]
        public void RarityNameFollowsTheCurrentLanguage()
        {
            Application.SetDataPath(AssetsFolder());
            try
            {
                LocalizationManager.CurrentLanguage = "English";
                Assert.EndsWith(">Legendary</color>", ItemUtil.GetItemRarityStringInColor(ERarity.Legendary));

                LocalizationManager.CurrentLanguage = "French";
                Assert.EndsWith(">Légendaire</color>", ItemUtil.GetItemRarityStringInColor(ERarity.Legendary));
            }
            finally
            {
                LocalizationManager.CurrentLanguage = "English";
            }
        }

        private static string AssetsFolder([CallerFilePath] string testFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(testFile), "..", "..", "Assets");
        }
    }
}
