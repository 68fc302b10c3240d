using Core.Interface;
using Modules.GamePhases;
using Modules.Progression;
using Tests.Quest;
using UnityEngine;
using Xunit;

namespace Tests.Progression
{
    /// <summary>
    /// Levels reached in Quest_01 on the shipped data: the game pauses under the level-up screen,
    /// Skip opens the level's chest into the player's crafting materials, Continue shows the next
    /// level queued or closes the screen, and the quest goes on.
    /// </summary>
    public class LevelUpTests : QuestGame
    {
        private const string Panel = "LevelUpScreen(Clone)/Panel/";

        /// <summary>The level's page shown, Skip once its intro is done, then Continue once the chest's loot is shown.</summary>
        private void LootTheLevelsChest(int level)
        {
            WaitUntil(() => GameObject.Find(Panel + "Title")?.GetComponent<TMPro.TextMeshProUGUI>().text == "Level " + level + " reached!");
            Assert.NotNull(GameObject.Find(Panel + "Rewards/LevelUpChest(Clone)"));
            int materials = CraftingMaterials();
            EngineLoop.RunFrames(15);
            Click(Panel + "Phase1/Skip");
            Click(Panel + "Phase2/Continue");
            Assert.True(CraftingMaterials() > materials);
        }

        [Fact]
        public void TwoLevelsAtOnceAreShownInTurn_EachChestGivesMaterials_ThenTheQuestGoesOn()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            IPlayerProgression player = GameEngine.Module<IProgressionModule>().PlayerProgression;

            // As kills' experience adds it.
            player.AddExperience(230);
            Assert.Equal(3, player.Level);

            WaitFor(Panel + "Phase1/Skip");
            Assert.True(Phases.IsPaused);
            Assert.Equal(0f, Time.timeScale);
            LootTheLevelsChest(2);
            LootTheLevelsChest(3);
            Assert.NotNull(GameObject.Find(Panel + "Rewards/LevelUpHeroSlot(Clone)"));

            WaitUntil(() => GameObject.Find("LevelUpScreen(Clone)") == null && !Phases.IsPaused);
            Assert.Equal(1f, Time.timeScale);
            EndTurn();
            Assert.IsType<HeroPhase>(Phases.CurrentPhase);
            AssertNoError();
        }
    }
}
