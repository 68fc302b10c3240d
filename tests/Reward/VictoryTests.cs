using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Inventory;
using Modules.Progression;
using Tests.Quest;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Reward
{
    /// <summary>
    /// Quest_01 won from the map, then played on as a user does: the chest screen opens the
    /// quest's chest into the inventory, the results grant the quest's gold and experience, show
    /// the party and light "new best" for each stat that beats the quest's record, and lead back
    /// to the map or to the main menu.
    /// </summary>
    public class VictoryTests : QuestGame
    {
        private const string Chests = "OpenChestScreen(Clone)/";
        private const string Result = "Result(Clone)/";
        private const string Stats = Result + "Summary/Stats/";

        private static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<TextMeshProUGUI>().text;
        }

        private static int Owned(params string[] items)
        {
            IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
            return items.Sum(item => inventory.GetQuantity(new ItemId(item), inventory.GetPlayerInventoryId()));
        }

        private static readonly string[] Materials = { "Wood", "Metal", "Leather", "Gem" };

        [Fact]
        public void TheChestOpensIntoTheInventory_TheResultsGrantGoldAndXpShowTheHeroesAndNewBests_TheMapOpensQuest2()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            PlayToTheEnd();
            Assert.True(Phases.Win);

            // The quest's Common chest drops; its loot goes to the inventory and is listed once opened.
            Click(Chests + "Button", 600);
            Assert.Equal("x1", Text(Chests + "Chests/Common/Quantity"));
            Assert.Equal("-", Text(Chests + "Chests/Rare/Quantity"));
            WaitFor(Chests + "Button");
            Transform listed = GameObject.Find(Chests + "YourLoot/Content").transform;
            Assert.True(listed.childCount > 0);
            int loot = Enumerable.Range(0, listed.childCount).Sum(i => int.Parse(listed.GetChild(i).Find("Quantity").GetComponent<TextMeshProUGUI>().text.Substring(1)));
            Assert.Equal(loot, Owned(Materials));
            // A Common chest holds one or two materials, drawn: one here.
            Assert.Equal(1, loot);
            Assert.Equal("Continue", GameObject.Find(Chests + "Button/Label").GetComponent<TextMeshProUGUI>().text);

            // The results: the quest's 75 gold and 150 XP (60 came from the kill), its chest, the
            // XP bar after the level-ups, the party's best hero and the other one on the Heroes tab;
            // a first win beats every record.
            IPlayerProgression player = GameEngine.Module<IProgressionModule>().PlayerProgression;
            int gold = Owned("Gold");
            Click(Chests + "Button");
            WaitFor(Result + "BackToMap", 600);
            WaitUntil(() => Owned("Gold") == gold + 75);
            Assert.Equal(3, player.Level);
            Assert.Equal(5, player.Experience);
            Assert.Equal("Tester - Level 3", Text(Result + "XpBar/Level"));
            Assert.Equal("5 / 104 XP", Text(Result + "XpBar/Xp"));
            Assert.Equal("+75", Text(Result + "Summary/Loot/Gold"));
            Assert.Equal("x1", Text(Result + "Summary/Loot/Chests/ResultChest(Clone)/Count"));
            Assert.Equal("Quest 1: The Cellar", Text(Result + "QuestName"));
            Assert.Equal("1", Text(Stats + "Kills/Value"));
            Assert.NotNull(GameObject.Find(Stats + "Time/NewBest"));
            Assert.NotNull(GameObject.Find(Stats + "Kills/NewBest"));
            Assert.NotNull(GameObject.Find(Stats + "Tiles/NewBest"));
            CloseTheLevelUps();
            Click(Result + "HeroesTab");
            WaitFor(Result + "Heroes/Hero0/Name");
            Assert.Equal(new[] { "Artus Cimber", "Dragonbait" }, new[] { Text(Result + "BestHero/Name"), Text(Result + "Heroes/Hero0/Name") }.OrderBy(n => n));
            Assert.Null(GameObject.Find(Result + "Heroes/Hero1"));

            // Back to map draws the path to Quest 2, whose node opens once the line arrives.
            Click(Result + "BackToMap");
            string node2 = "Map(Clone)/Scroll/Content/Nodes/Node2/Button";
            WaitFor(node2, 600);
            Assert.False(GameObject.Find(node2).GetComponent<Button>().interactable);
            WaitUntil(() => GameObject.Find(node2).GetComponent<Button>().interactable, 600);
            Assert.Null(GameObject.Find("Hud(Clone)"));
            AssertNoError();
        }

        [Fact]
        public void AWinWithNothingBetterThanTheRecordLightsNoNewBest_PlayNextGoesToTheMainMenu()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            // Earlier wins left a record no play beats: 1 second, 9 monsters, 9 tiles.
            IQuestProgression quests = GameEngine.Module<IProgressionModule>().QuestProgression;
            quests.RegisterNewProgression(new QuestId("Quest_01"), new QuestProgressionInfo(EDifficulty.Normal, 1f, 9, 9));
            PlayToTheEnd();
            Assert.True(Phases.Win);

            OpenTheChestsToTheResults();
            WaitUntil(() => Text(Stats + "Kills/Value") == "1");
            Assert.Null(GameObject.Find(Stats + "Time/NewBest"));
            Assert.Null(GameObject.Find(Stats + "Kills/NewBest"));
            Assert.Null(GameObject.Find(Stats + "Tiles/NewBest"));
            Assert.Equal(9, quests.GetProgression(new QuestId("Quest_01")).BestKillCount);

            CloseTheLevelUps();
            Click(Result + "PlayNext");
            WaitFor("MainMenu(Clone)/Menu/MainMenuPanel", 600);
            Assert.Null(GameObject.Find("Result(Clone)"));
            AssertNoError();
        }
    }
}
