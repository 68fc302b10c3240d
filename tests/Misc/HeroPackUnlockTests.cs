/*
 * Owning a DLC through SteamManager makes the shipped game offer its hero pack. The first test
 * checks the unlock popup on entering the map and how it closes. The second checks that the
 * options list only owned packs and that Confirm turns the bonus on and writes it to the save.
 */
using System.IO;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Inventory;
using Modules.Save;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Misc
{
    /// <summary>
    /// The shipped hero packs, one owned by the test's own Steam call: its unlock popup on the
    /// map's entry, and its bonus toggle on the Option screen.
    /// </summary>
    public class HeroPackUnlockTests : ShippedGame
    {
        private static IHeroPackSystem Packs => GameEngine.Module<IInventoryModule>().PackSystem;

        [Fact]
        public void AnOwnedPackIsUnlockedOnTheMapsEntry_ItsPopupShownUntilClosed()
        {
            StartToTheMainMenu();
            // Ownership is set before the new game so the check made on the map's entry sees it.
            SteamManager.SetDlcOwned(new AppId_t(3000002), true);
            NewGameToTheMap();

            WaitFor("HeroPackUnlockPopup(Clone)/CloseButton");
            Assert.Equal("Explorer pack", GameObject.Find("HeroPackUnlockPopup(Clone)/Title").GetComponent<TMP_Text>().text);
            Assert.True(Packs.IsPackUnlocked(new GenericId("ExplorerPack")));
            EngineLoop.RunFrames(30);
            // Thirty frames later the popup is still there; only the close button removes it.
            Assert.NotNull(GameObject.Find("HeroPackUnlockPopup(Clone)"));

            Click("HeroPackUnlockPopup(Clone)/CloseButton");
            WaitUntil(() => !GameEngine.Module<IScreenModule>().IsScreenLoaded(EScreen.HeroPackUnlockPopup));
            // Closing the popup leaves no pack waiting to be unlocked.
            Assert.Empty(Packs.GetPackToUnlock());
            AssertNoError();
        }

        [Fact]
        public void TheOptionsShowTheBonusToggleOfOwnedPacksOnly_ConfirmSavesTheBonus()
        {
            GenericId diplomat = new GenericId("DiplomatPack");
            StartToTheMainMenu();
            SteamManager.SetDlcOwned(new AppId_t(3000001), true);

            Click("MainMenu(Clone)/Menu/MainMenuPanel/OptionsButton");
            const string panel = "Option(Clone)/Panels/HeroPackPanel/";
            WaitFor(panel + "DiplomatPack");
            Assert.Null(GameObject.Find(panel + "ExplorerPack"));
            Assert.False(GameObject.Find(panel + "DiplomatPack").GetComponent<Toggle>().isOn);

            Click(panel + "DiplomatPack");
            // Clicking the toggle alone does not activate the bonus; Confirm applies it.
            Assert.False(Packs.IsPackBonusActive(diplomat));
            Click("Option(Clone)/ConfirmButton");
            Assert.True(Packs.IsPackBonusActive(diplomat));
            // The save text is passed through EncryptDecrypt before the pack id is looked for in
            // it.
            Assert.Contains("DiplomatPack", EncryptorDecryptor.EncryptDecrypt(File.ReadAllText(Path.Combine(SaveFolder, "main.save"))));
            AssertNoError();
        }
    }
}
