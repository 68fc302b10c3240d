using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Progression;
using Modules.Save;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.CharacterSelection
{
    /// <summary>
    /// Character selection on the shipped data, from a new game's map: Quest 1's Start
    /// opens it; the team, its cap, Back and Start are driven by clicks.
    /// </summary>
    public class CharacterSelectionTests : ShippedGame
    {
        private const string Screen = "CharacterSelection(Clone)/";

        /// <summary>From the main menu to character selection for Quest 1 at Hard.</summary>
        private void OpenCharacterSelection()
        {
            StartToTheMainMenu();
            NewGameToTheMap();
            Click("Map(Clone)/Scroll/Content/Nodes/Node1/Button");
            WaitUntil(() => GameObject.Find("Map(Clone)/QuestInfo/Xp").GetComponent<TMPro.TextMeshProUGUI>().text != "");
            Click("Map(Clone)/QuestInfo/Hard");
            Click("Map(Clone)/QuestInfo/Start");
            WaitUntil(() => Shown(EScreen.CharacterSelection) && !Shown(EScreen.Map));
            WaitFor(Screen + "Stats/HitPoints/Value");
        }

        private static bool Shown(EScreen screen)
        {
            return GameEngine.Module<IScreenModule>().IsShown(screen);
        }

        private static bool Interactable(string path)
        {
            return GameObject.Find(Screen + path).GetComponent<Button>().interactable;
        }

        private static EntityId Portrait(int slot)
        {
            return GameObject.Find(Screen + "Team/Slot" + slot).GetComponent<TeamDisplayerItem>().CurrentId;
        }

        [Fact]
        public void AQuestsStartOpensIt_TheTeamIsCappedByTheUnlockedSlots_APickedPowerAndTheTeamAreSavedOnBack()
        {
            OpenCharacterSelection();
            Assert.Contains("Quest 1: The Cellar", DeviceEvents.Screen());
            // Beside hit points, armour and speed, the surge value: 10 max hit points / 4.
            WaitUntil(() => GameObject.Find(Screen + "Stats/Surge/Value").GetComponent<TMPro.TextMeshProUGUI>().text == "2");
            Assert.False(Interactable("StartButton"));
            // Level 1 unlocks two of the four slots; the others show their lock.
            Assert.Null(GameObject.Find(Screen + "Team/Slot1/Lock"));
            Assert.NotNull(GameObject.Find(Screen + "Team/Slot2/Lock"));

            Click(Screen + "Heroes/Hero0/NotSelected");
            Click(Screen + "Heroes/Hero3/NotSelected");
            Assert.Equal(new[] { new EntityId("ArtusCimber"), new EntityId("Dragonbait") }, new[] { Portrait(0), Portrait(1) });
            Assert.True(Interactable("StartButton"));
            Assert.False(Interactable("Heroes/Hero1/NotSelected"));
            DeviceEvents.Handle("click " + Screen + "Heroes/Hero1/NotSelected");
            IHeroesProgression heroes = GameEngine.Module<IProgressionModule>().HeroesProgression;
            Assert.Equal(new[] { EHero.ArtusCimber, EHero.Dragonbait }, heroes.GetSelectedHero());

            // A hero leaving the team moves the next one up and frees a slot.
            Click(Screen + "Heroes/Hero0/Selected");
            Assert.Equal(new[] { new EntityId("Dragonbait"), EntityId.Invalid }, new[] { Portrait(0), Portrait(1) });
            Assert.True(Interactable("Heroes/Hero1/NotSelected"));

            // The shown hero's at-will slot lists its at-will powers, the default one picked: the
            // other one picked takes the slot.
            Click(Screen + "Heroes/Hero0/Customize");
            WaitFor(Screen + "Powers/List/SpellItem(Clone)");
            Click(Screen + "Powers/Slot0");
            Click(Screen + "Powers/List/SpellItem(Clone)/Select");

            // Two heroes shown one after the other, the first still loading: no error.
            Click(Screen + "Heroes/Hero1/Customize");
            Click(Screen + "Heroes/Hero2/Customize");
            EngineLoop.RunFrames(30);
            AssertNoError();

            Click(Screen + "BackButton");
            WaitUntil(() => Shown(EScreen.Map) && !Shown(EScreen.CharacterSelection));
            SaveModule save = (SaveModule)GameEngine.Module<ISaveModule>();
            SlotSave onDisk = save.LoadSlotSave(ESlots.SLOT_0, save.GameSave.SteamId);
            Assert.True(onDisk.HeroesProgressionSave.GetHeroProgressionSave(new EntityId("Dragonbait")).Selected);
            Assert.False(onDisk.HeroesProgressionSave.GetHeroProgressionSave(new EntityId("ArtusCimber")).Selected);
            Assert.Equal(new[] { new AttackSpellId("ArtusLunge"), new AttackSpellId("ArtusSecondWind") }, onDisk.HeroesProgressionSave.GetHeroProgressionSave(new EntityId("ArtusCimber")).SelectedSpells);
            AssertNoError();
        }
    }
}
