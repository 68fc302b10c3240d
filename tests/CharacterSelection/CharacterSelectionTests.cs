using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Progression;
using Tests.Map;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.CharacterSelection
{
    using Xunit;

    /// <summary>Character selection, opened from the map for the Endless Dungeon and driven by clicks.</summary>
    public class CharacterSelectionTests
    {
        private const string Screen = "Screens/CharacterSelection(Clone)/";

        private static bool Interactable(string path)
        {
            return GameObject.Find(Screen + path).GetComponent<Button>().interactable;
        }

        private static EntityId Portrait(int index)
        {
            return GameObject.Find(Screen + "Team/P" + index).GetComponent<TeamDisplayerItem>().CurrentId;
        }

        [Fact]
        public void APowerPickedForASlotReplacesItsSpellAndIsSavedWithTheHero()
        {
            using (new MapGame())
            {
                MapGame.PastTutorial();
                MapGame.EnterMap();
                MapGame.OpenCharacterSelection();
                // The first hero is shown, with its second slot open: the daily power it has equipped.
                MapGame.Until(() => GameObject.Find(Screen + "Powers/List/SpellItem(Clone)") != null);
                Assert.Equal("10", GameObject.Find(Screen + "HitPoints").GetComponent<TMPro.TextMeshProUGUI>().text);
                Assert.False(Interactable("Powers/Slot1"));
                Assert.True(Interactable("Powers/Slot0"));
                Assert.NotNull(GameObject.Find(Screen + "Powers/List/SpellItem(Clone)/Selected"));
                Assert.Null(GameObject.Find(Screen + "Powers/List/SpellItem(Clone)/Select"));

                MapGame.Click(Screen + "Powers/Slot0");
                EngineLoop.RunFrame();
                Assert.Equal(2, GameObject.Find(Screen + "Powers/List").transform.childCount);
                MapGame.Click(Screen + "Powers/List/SpellItem(Clone)/Select");
                IHeroPowerConfiguration powers = MapGame.Module<IProgressionModule>().HeroesProgression.GetHeroPowerConfiguration(new EntityId("Artus"));
                Assert.Equal(new[] { new AttackSpellId("Cleave"), new AttackSpellId("Smite") }, powers.GetSelectedSpellList());
                Assert.Equal(new[] { "Select", "Selected" }, new[] { ShownChoice(0), ShownChoice(1) });

                MapGame.Click(Screen + "Back");
                MapGame.Until(() => MapGame.Module<IScreenModule>().IsShown(EScreen.Map));
                var saved = MapGame.Module<ISaveModule>().GetSelectedSlotSave().HeroesProgressionSave.GetHeroProgressionSave(new EntityId("Artus"));
                Assert.Equal(new[] { new AttackSpellId("Cleave"), new AttackSpellId("Smite") }, saved.SelectedSpells);
                MapGame.NoErrors();
            }
        }

        /// <summary>Which of its select buttons the spell item at that place in the list shows.</summary>
        private static string ShownChoice(int index)
        {
            Transform item = GameObject.Find(Screen + "Powers/List").transform.GetChild(index);
            return item.Find("Select").gameObject.activeSelf ? "Select" : "Selected";
        }

        [Fact]
        public void TheTeamIsCappedByTheUnlockedSlots_BackSavesItAndReturnsToTheMap_StartLoadsTheQuest()
        {
            using (new MapGame())
            {
                MapGame.PastTutorial();
                MapGame.EnterMap();
                MapGame.OpenCharacterSelection();
                Assert.False(Interactable("Start"));
                Assert.NotNull(GameObject.Find(Screen + "Team/P2/Lock"));

                MapGame.Click(Screen + "Hero0/NotSelected");
                Assert.True(Interactable("Start"));
                MapGame.Click(Screen + "Hero3/NotSelected");
                MapGame.Until(() => Portrait(1) == new EntityId("Dragonbait"));
                Assert.Equal(new EntityId("Artus"), Portrait(0));
                // Level 1 unlocks two slots: the team is full.
                Assert.False(Interactable("Hero1/NotSelected"));
                Assert.False(Interactable("Hero2/NotSelected"));

                MapGame.Click(Screen + "Hero0/Selected");
                Assert.Equal(new EntityId("Dragonbait"), Portrait(0));
                Assert.Equal(EntityId.Invalid, Portrait(1));
                Assert.True(Interactable("Hero1/NotSelected"));
                Assert.Equal(new[] { EHero.Dragonbait }, MapGame.Module<IProgressionModule>().HeroesProgression.GetSelectedHero());

                MapGame.Click(Screen + "Back");
                MapGame.Until(() => MapGame.Module<IScreenModule>().IsShown(EScreen.Map) && !MapGame.Module<IScreenModule>().IsShown(EScreen.CharacterSelection));
                Assert.True(MapGame.Module<ISaveModule>().GetSelectedSlotSave().HeroesProgressionSave.GetHeroProgressionSave(new EntityId("Dragonbait")).Selected);
                MapGame.NoErrors();

                MapGame.OpenCharacterSelection();
                // The team is shown afresh: the saved hero once.
                Assert.Equal(new EntityId("Dragonbait"), Portrait(0));
                Assert.Equal(EntityId.Invalid, Portrait(1));
                Assert.True(Interactable("Start"));
                MapGame.Click(Screen + "Start");
                MapGame.Until(() => MapGame.Module<IScreenModule>().CurrentState == EScreenState.GameLoading);
                IGameSessionModule session = MapGame.Module<IGameSessionModule>();
                Assert.Equal(new QuestId("EndlessDungeon"), session.CurrentQuestData.QuestId);
                Assert.Equal(EDifficulty.Hard, session.Difficulty);
                Assert.Equal("EndlessDungeon(Clone)", session.CurrentQuestData.name);
            }
        }
    }
}
