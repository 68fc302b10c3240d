/*
 * Tests the save flow by driving the main menu as a user clicks it, and by calling the save
 * module's handles directly. Each menu test seeds SaveFolder with json passed through
 * EncryptDecrypt before StartToMainMenu, because the assertions expect the game to act on those
 * files at start. It then clicks through panels and checks the files on disk, main.save's decoded
 * text and the module's SelectedSlot. The helpers run 30 frames after starting and after each
 * click, so the next lookup sees the panel that the step opened.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Core.DataTypes;
using Core.Interface;
using Modules.Save;
using UnityEngine;
using Xunit;

namespace Tests.Save
{
    /// <summary>
    /// The game started as the Player starts it, with a Steam user signed in, over the shipped
    /// resources and bundles; the save folder is the temp one beside the data folder.
    /// </summary>
    public class SaveTests : ShippedGame
    {
        private void Write(string file, string json)
        {
            // Creates the save folder first, since nothing has run yet to create it, and encodes
            // the json the way the game's own save files are read.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(SaveFolder).FullName, file), EncryptorDecryptor.EncryptDecrypt(json));
        }

        private string Read(string file)
        {
            // Applies the same EncryptDecrypt call as Write; every assertion on main.save's text
            // relies on this giving the json back.
            return EncryptorDecryptor.EncryptDecrypt(File.ReadAllText(Path.Combine(SaveFolder, file)));
        }

        private void StartToMainMenu()
        {
            StartToTheMainMenu();
            EngineLoop.RunFrames(30);
        }

        private void ClickMenu(string path)
        {
            DeviceEvents.Handle("click MainMenu(Clone)/Menu/" + path);
            // The 30 frames let the clicked panel open before the next path is looked up, so a
            // chain of ClickMenu calls can walk from panel to panel.
            EngineLoop.RunFrames(30);
        }

        private bool Interactable(string path)
        {
            return GameObject.Find("MainMenu(Clone)/Menu/" + path).GetComponent<UnityEngine.UI.Button>().interactable;
        }

        [Fact]
        public void NewGameInAFreeSlotCreatesItsSaveUnderTheSpinnerSelectsItAndShowsTheIntroduction()
        {
            StartToMainMenu();

            ClickMenu("MainMenuPanel/NewGameButton");
            // Sent straight to DeviceEvents instead of through ClickMenu, so no frames run and the
            // spinner can be asserted while the save is still under way.
            DeviceEvents.Handle("click MainMenu(Clone)/Menu/NewGamePanel/Slot1/Empty/NewButton");

            Assert.NotNull(GameObject.Find("SaveSpinner(Clone)/Spinner"));
            // The log is the failure message, so a start that never reaches the introduction shows
            // what the game printed.
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("IntroductionScreen(Clone)") != null, 300), Log.ToString());
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("SaveSpinner(Clone)/Spinner") == null, 60));
            Assert.True(File.Exists(Path.Combine(SaveFolder, "slot_SLOT_1.save")));
            Assert.Contains("\"lastSelectedSlot\": 2", Read("main.save"));
            Assert.Equal(ESlots.SLOT_1, GameEngine.Module<ISaveModule>().SelectedSlot);
            Assert.DoesNotContain("Exception", Log.ToString());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AUsedSlotsDeleteOnTheLoadPanelAsksFirst_ConfirmingRemovesItsFileAndFreesIt_CancellingKeepsIt(bool confirm)
        {
            Write("main.save", "{\"steamId\": " + SteamId + ", \"lastSelectedSlot\": 1, \"slotsUsed\": 1}");
            Write("slot_SLOT_0.save", "{\"steamId\": " + SteamId + "}");
            StartToMainMenu();

            ClickMenu("MainMenuPanel/LoadGameButton");
            ClickMenu("LoadGamePanel/Slot0/Used/DeleteButton");
            // The delete click swaps the slot's Used view for its Delete confirmation, yet the
            // file stays on disk until the choice is made.
            Assert.Null(GameObject.Find("MainMenu(Clone)/Menu/LoadGamePanel/Slot0/Used"));
            Assert.True(File.Exists(Path.Combine(SaveFolder, "slot_SLOT_0.save")));
            ClickMenu(confirm ? "LoadGamePanel/Slot0/Delete/ConfirmButton" : "LoadGamePanel/Slot0/Delete/CancelButton");

            Assert.Null(GameObject.Find("MainMenu(Clone)/Menu/LoadGamePanel/Slot0/Delete"));
            // Confirm removes the file and shows Empty; Cancel keeps the file and the Used view,
            // and main.save's counts stay as written.
            Assert.Equal(!confirm, File.Exists(Path.Combine(SaveFolder, "slot_SLOT_0.save")));
            Assert.Equal(confirm, GameObject.Find("MainMenu(Clone)/Menu/LoadGamePanel/Slot0/Empty") != null);
            Assert.Equal(!confirm, GameObject.Find("MainMenu(Clone)/Menu/LoadGamePanel/Slot0/Used") != null);
            Assert.Contains(confirm ? "\"slotsUsed\": 0" : "\"slotsUsed\": 1", Read("main.save"));
            Assert.Contains(confirm ? "\"lastSelectedSlot\": 0" : "\"lastSelectedSlot\": 1", Read("main.save"));
        }

        [Theory]
        [InlineData("MainMenuPanel/ResumeButton", null)]
        [InlineData("MainMenuPanel/LoadGameButton", "LoadGamePanel/Slot2/Used/LoadButton")]
        public void ResumingOrLoadingAUsedSlotReloadsTheModulesFromItsSave(string button, string slot)
        {
            // Only SLOT_0 and SLOT_2 have files, and only SLOT_2 carries a level, so level 7 after
            // either path proves that SLOT_2's save was loaded.
            Write("main.save", "{\"steamId\": " + SteamId + ", \"lastSelectedSlot\": 4, \"slotsUsed\": 5}");
            Write("slot_SLOT_0.save", "{\"steamId\": " + SteamId + "}");
            Write("slot_SLOT_2.save", "{\"steamId\": " + SteamId + ", \"playerProgressionSave\": {\"level\": 7}}");
            StartToMainMenu();

            ClickMenu(button);
            if (slot != null)
            {
                ClickMenu(slot);
            }

            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("IntroductionScreen(Clone)") != null, 300), Log.ToString());
            Assert.Equal(ESlots.SLOT_2, GameEngine.Module<ISaveModule>().SelectedSlot);
            Assert.Equal(7, GameEngine.Module<IProgressionModule>().PlayerProgression.Level);
        }

        /// <summary>
        /// A game save under another Steam id is reset; a slot save under another id than its game
        /// save is refused and its slot freed. Either way nothing can be resumed or loaded.
        /// </summary>
        [Theory]
        [InlineData(76561198000000002, 76561198000000002)]
        [InlineData(SteamId, 76561198000000002)]
        public void ASaveOfAnotherSteamUserIsNotLoaded(ulong gameSaveId, ulong slotSaveId)
        {
            Write("main.save", "{\"steamId\": " + gameSaveId + ", \"lastSelectedSlot\": 1, \"slotsUsed\": 1}");
            Write("slot_SLOT_0.save", "{\"steamId\": " + slotSaveId + "}");
            // In both cases main.save ends rewritten under the signed-in SteamId with slotsUsed 0,
            // which leaves Resume and Load disabled.
            StartToMainMenu();

            Assert.False(Interactable("MainMenuPanel/ResumeButton"));
            Assert.False(Interactable("MainMenuPanel/LoadGameButton"));
            Assert.Contains("\"steamId\": " + SteamId, Read("main.save"));
            Assert.Contains("\"slotsUsed\": 0", Read("main.save"));
        }

        [Fact]
        public void ASaveHandleReadsItsMainFileFromItsIdsFolderAndDeleteRemovesTheFolder()
        {
            // The folder for SaveId "game" sits under persistent/Save, and its "main" file is
            // written as plain json without EncryptDecrypt, which the handle still reads.
            string folder = Directory.CreateDirectory(Path.Combine(Root, "persistent", "Save", "game")).FullName;
            File.WriteAllText(Path.Combine(folder, "main"), "{\"dummyBoolSave\": true}");
            StartToMainMenu();
            ISaveModule save = GameEngine.Module<ISaveModule>();

            ISaveHandle<MCASave> handle = save.GetMCASaveHandle();
            ISaveHandle<MCASave> other = save.GetSaveHandle<MCASave>(new SaveId("other"));

            Assert.True(handle.Main.DummyBoolSave);
            // GetMCASaveHandle is the handle for SaveId "game": asking for that id again returns
            // the same instance, not a new one.
            Assert.Same(handle, save.GetSaveHandle<MCASave>(new SaveId("game")));
            Assert.True(other.Exists("main"));
            save.Delete(new SaveId("game"));
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void AHandleWritesABinaryFileAndReadsTheSameDataBack_AFileOfAnotherTypeIsRefused()
        {
            // Uses the base start without the extra frames, since this test clicks no menu and
            // only calls the handle.
            StartToTheMainMenu();
            ISaveHandle<MCASave> handle = GameEngine.Module<ISaveModule>().GetMCASaveHandle();
            var quests = new List<QuestId> { new QuestId("Quest_Tutorial"), new QuestId("Quest_01") };
            Assert.False(handle.Exists("quests"));

            handle.SaveBinaryFile("quests", quests);
            Assert.True(handle.Exists("quests"));
            List<QuestId> read = handle.LoadBinaryFile<List<QuestId>>("quests");
            // Loading builds a new list that is equal by value to the saved one, so the data went
            // through the file and not through a kept reference.
            Assert.NotSame(quests, read);
            Assert.Equal(quests, read);

            // A file replaced by one that holds another type is refused before any of it is built.
            handle.SaveBinaryFile("quests", new List<string> { "Quest_01" });
            Assert.Throws<SerializationException>(() => handle.LoadBinaryFile<List<QuestId>>("quests"));
            AssertNoError();
        }
    }
}
