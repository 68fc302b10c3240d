using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using Modules.Camera;
using Modules.Character;
using Modules.Database;
using Modules.Entity;
using Modules.GamePhases;
using Modules.GameSession;
using Modules.Inventory;
using Modules.Quest;
using Modules.Save;
using Modules.Screen;
using Newtonsoft.Json.Linq;
using Tests.Board;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests.Quest
{
    using Xunit;

    /// <summary>
    /// A kill's loot in a quest's hero phase when the hero draws more than it keeps, which the
    /// shipped heroes (one drawn, one kept) never do; the quest's start from the map is
    /// QuestPlayTests'. The bundle is BoardTests' board with the loading screen, the screens' animators, the
    /// HUD's objective and loot panels, the goblin's loot table and two items added.
    /// </summary>
    public class QuestStartTests : TestGame
    {
        private const string Added = @"{
  ""ScreenAnimator"": {""$type"": ""RuntimeAnimatorController"", ""defaultState"": ""Hidden"", ""states"": [{""name"": ""Hidden"", ""length"": 1, ""loop"": true},
    {""name"": ""Intro"", ""length"": 0.3, ""next"": ""Idle"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""IntroDone""}]},
    {""name"": ""Idle"", ""length"": 1, ""loop"": true},
    {""name"": ""Outro"", ""length"": 0.3, ""next"": ""Hidden"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""OutroDone""}]}],
    ""transitions"": [{""trigger"": ""Intro"", ""to"": ""Intro""}, {""trigger"": ""Outro"", ""to"": ""Outro""}]},
  ""GameLoading"": {""$type"": ""GameObject"", ""name"": ""GameLoading"", ""components"": [{""$type"": ""Canvas""},
      {""$type"": ""Animator"", ""runtimeAnimatorController"": ""ScreenAnimator""}, {""$type"": ""TriggerAnimationEvent""},
      {""$type"": ""GameLoadingScreen"", ""animator"": {""$ref"": """"}, ""animationTrigger"": {""$ref"": """"}, ""loadingFillImage"": {""$ref"": ""Fill""}}],
    ""children"": [{""name"": ""Fill"", ""components"": [{""$type"": ""Image""}]}]},
  ""ObjectiveItem"": {""$type"": ""GameObject"", ""name"": ""ObjectiveItem"", ""components"": [{""$type"": ""TextMeshProUGUI""},
      {""$type"": ""ObjectiveItem"", ""description"": {""$ref"": """"}, ""checkmark"": {""$ref"": ""Check""}, ""complete"": {""$ref"": ""Check""}}],
    ""children"": [{""name"": ""Check""}]},
  ""LootAnimator"": {""$type"": ""RuntimeAnimatorController"", ""name"": ""LootAnimator"", ""defaultState"": ""Hidden"", ""states"": [{""name"": ""Hidden"", ""length"": 1, ""loop"": true},
      {""name"": ""Show"", ""length"": 0.3, ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""OnLootAppearDone""}]},
      {""name"": ""Close"", ""length"": 0.3, ""next"": ""Hidden"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""OnLootClose""}]}],
    ""transitions"": [{""trigger"": ""ShowLoot"", ""to"": ""Show""}, {""trigger"": ""CloseLoot"", ""to"": ""Close""}]},
  ""LootSlot"": {""$type"": ""GameObject"", ""name"": ""LootSlot"", ""components"": [{""$type"": ""Image""},
      {""$type"": ""SelectItemPopupItemSlot"", ""frame"": {""$ref"": """"}, ""iconItem"": {""$ref"": ""Icon""}, ""qntTxt"": {""$ref"": ""Quantity""}},
      {""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""SelectItemPopupItemSlot""}, ""m_MethodName"": ""OnClick""}]}}],
    ""children"": [{""name"": ""Icon"", ""components"": [{""$type"": ""Image""}, {""$type"": ""IconItem""}]}, {""name"": ""Quantity"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}]},
  ""Potion"": {""$type"": ""ItemData"", ""id"": {""id"": ""Potion""}, ""iconId"": {""id"": ""Hero""}, ""nameLocId"": ""Items/HealingPotion_Name_ID"", ""descriptionLocId"": ""Items/HealingPotion_Name_ID"", ""inventoryDestination"": ""CURRENT_HERO"", ""cost"": {}, ""attackSpellId"": {""id"": """"}, ""itemPrefab"": {""$type"": ""GameObject"", ""name"": ""Potion""}},
  ""Dagger"": {""$type"": ""ItemData"", ""id"": {""id"": ""Dagger""}, ""iconId"": {""id"": ""Hero""}, ""nameLocId"": ""Items/HealingPotion_Name_ID"", ""descriptionLocId"": ""Items/HealingPotion_Name_ID"", ""inventoryDestination"": ""CURRENT_HERO"", ""cost"": {}, ""attackSpellId"": {""id"": """"}, ""itemPrefab"": {""$type"": ""GameObject"", ""name"": ""Dagger""}},
  ""RewardModuleConfig"": {""$type"": ""RewardModuleConfig""},
  ""SaveSpinner"": {""$type"": ""GameObject"", ""name"": ""SaveSpinner"", ""components"": [{""$type"": ""SaveSpinner"", ""spinner"": {""$ref"": ""Spinner""}}],
    ""children"": [{""name"": ""Spinner"", ""active"": false}]},
  ""ToolTip"": {""$type"": ""GameObject"", ""name"": ""ToolTip"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Canvas""}, {""$type"": ""ToolTipView"", ""title"": {""$ref"": ""Title""}, ""description"": {""$ref"": ""Title""}}],
    ""children"": [{""name"": ""Title"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}]}
}";

        private const string Hud = @"{
  ""components"": [{""$type"": ""Animator"", ""runtimeAnimatorController"": ""ScreenAnimator""}, {""$type"": ""TriggerAnimationEvent""}],
  ""screen"": {""animator"": {""$ref"": """"}, ""animationTrigger"": {""$ref"": """"}, ""objectivePanel"": {""$ref"": ""Objectives""}, ""lootPanel"": {""$ref"": ""Loot""}},
  ""children"": [{""name"": ""Objectives"", ""components"": [{""$type"": ""ObjectivePanel"", ""layout"": {""$ref"": ""Objectives""}, ""objectiveItemPrefab"": ""ObjectiveItem""}]},
    {""name"": ""Loot"", ""active"": false, ""components"": [{""$type"": ""Animator"", ""runtimeAnimatorController"": ""LootAnimator""}, {""$type"": ""TriggerAnimationEvent""},
      {""$type"": ""LootPanel"", ""animator"": {""$ref"": ""Loot""}, ""itemContainer"": {""$ref"": ""Loot/Item""}, ""itemIcon"": {""$ref"": ""Loot/Item""},
        ""itemTxt"": {""$ref"": ""Loot/Item""}, ""itemQntTxt"": {""$ref"": ""Loot/Item""}, ""goldContainer"": {""$ref"": ""Loot/Item""}, ""goldQntTxt"": {""$ref"": ""Loot/Item""}}],
      ""children"": [{""name"": ""Item"", ""components"": [{""$type"": ""Image""}, {""$type"": ""IconItem""}, {""$type"": ""TextMeshProUGUI""}]}]}],
  ""heroSection"": {""itemIconPrefab"": ""LootSlot""},
  ""lootTable"": {""$type"": ""ItemProbabilityTable"", ""itemProbabilities"": [{""itemId"": {""id"": ""Potion""}, ""probability"": 1}, {""itemId"": {""id"": ""Dagger""}, ""probability"": 1}]},
  ""stats"": [{""stat"": ""LootToDraw"", ""value"": 2, ""min"": 0, ""max"": 5}, {""stat"": ""LootToKeep"", ""value"": 1, ""min"": 0, ""max"": 5}]
}";

        private const string Objective = "MapScreen/Quest/Tutorial/Objective_ID";

        public QuestStartTests() : base("board")
        {
            SignIn();
            LinkShippedResources();
            WriteLocalCopy(QuestBundle());
            StartEngine();

            SaveModule save = AddBoardGameModules(true);
            Run(GameEngine.Module<IScreenModule>().InitBaseState());
            SelectNewSlot(save);
            SelectParty("ArtusCimber", "Dragonbait");
        }

        /// <summary>BoardTests' bundle, with what the loading path shows besides the board.</summary>
        private static string QuestBundle()
        {
            var bundle = JObject.Parse(BoardTests.Bundle);
            var assets = (JObject)bundle["$bundle"];
            assets.Merge(JObject.Parse(Added));
            var screens = (JObject)assets["ScreenModuleConfig"];
            ((JArray)screens["screens"]).Add(JObject.Parse(@"{""screen"": ""GameLoading"", ""prefab"": {""assetBundle"": ""board"", ""assetName"": ""GameLoading""}}"));
            screens["toolTipConfig"] = JObject.Parse(@"{""$type"": ""ToolTipConfig"", ""toolTips"": [{""type"": ""GenericToolTip"", ""prefab"": ""ToolTip""}]}");
            screens["baseState"] = "No_Screen";
            screens["permanentScreens"] = new JArray("SaveSpinner");
            screens["states"] = JArray.Parse(@"[{""state"": ""No_Screen"", ""screens"": []}, {""state"": ""CharacterSelection"", ""screens"": []}, {""state"": ""GameLoading"", ""screens"": [""GameLoading""]}]");
            JObject hud = JObject.Parse(Hud);
            var components = (JArray)assets["Hud"]["components"];
            ((JObject)components[1]).Merge(hud["screen"]);
            components.Merge(hud["components"], new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Concat });
            ((JArray)assets["Hud"]["children"]).Merge(hud["children"]);
            ((JObject)assets.SelectToken("Hud.children[?(@.name == 'Phases')].children[?(@.name == 'Hero')].components[2]")).Merge(hud["heroSection"]);
            assets["Goblin"]["components"][1]["killReward"]["itemLootTable"] = hud["lootTable"];
            ((JArray)assets["HeroStats"]["stats"]).Merge(hud["stats"]);
            assets["InventoryModuleConfig"]["itemDatabase"]["items"] = new JArray("Potion", "Dagger");
            assets["Quest"]["components"][0]["adventureSetup"] = "Adventure";
            assets["Quest"]["components"][0]["narratives"] = new JArray();
            assets["Quest"]["children"][0]["components"][1]["descriptionLocId"] = Objective;
            assets["Quest"]["children"][1]["components"][1]["descriptionLocId"] = Objective;
            return bundle.ToString();
        }

        /// <summary>Character selection left for the quest, as its Start does.</summary>
        private void EnterQuest()
        {
            IGameSessionModule session = GameEngine.Module<IGameSessionModule>();
            IAssetRequest<GameObject> quest = GameEngine.AssetBundleModule.GetAsset<GameObject>(Asset("Quest"));
            Run(quest);
            session.EnterCharacterSelection(quest.Asset.GetComponent<QuestData>(), EDifficulty.Normal);
            // What character selection's Start calls once its screen is out.
            session.EnterQuest();
        }

        [Fact]
        public void AKillDrawingMoreLootThanTheHeroKeeps_ShowsTheDrawInTheHeroPanel_TheClickedItemIsTheOneKept()
        {
            var phases = (GamePhasesModule)GameEngine.Module<IGamePhasesModule>();
            EnterQuest();
            Assert.True(EngineLoop.RunUntil(() => phases.CurrentPhase is HeroPhase && phases.CanEndTurn, 600));
            // The board scene's event system.
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            BaseHero hero = phases.CurrentHero;
            IEntity goblin = GameEngine.Module<IBoardModule>().GetEntityOnSquare(new SquareId(1, 0)).Single();

            // The goblin fights the hero, as if the hero had drawn it.
            phases.AddMonsterToHero(hero, new List<IEntity> { goblin });

            // As the hero's attack kills it, then loots what it killed. This seed draws both items.
            UnityEngine.Random.InitState(2);
            goblin.Die(hero);
            bool done = false;
            GameEngine.CoroutineRunner(Then(phases.LootKilledMonsters(), () => done = true));
            Transform section = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud).transform.Find("Phases/Hero");
            Transform loot = section.Find("Loot");
            Assert.True(EngineLoop.RunUntil(() => loot.gameObject.activeSelf, 100));
            Assert.False(section.Find("Actions").gameObject.activeSelf);
            Assert.Equal(2, loot.childCount);
            ItemId picked = loot.GetChild(0).GetComponent<SelectItemPopupItemSlot>().ItemData.Id;
            Assert.NotEqual(picked, loot.GetChild(1).GetComponent<SelectItemPopupItemSlot>().ItemData.Id);

            DeviceEvents.Handle("click Hud(Clone)/Phases/Hero/Loot/LootSlot(Clone)");
            Assert.True(EngineLoop.RunUntil(() => done, 300));

            Assert.False(loot.gameObject.activeSelf);
            Assert.True(section.Find("Actions").gameObject.activeSelf);
            IInventoryModule inventories = GameEngine.Module<IInventoryModule>();
            Assert.Equal(1, inventories.GetQuantity(picked, hero.InventoryId));
            Assert.Equal(1, new[] { "Potion", "Dagger" }.Sum(id => inventories.GetQuantity(new ItemId(id), hero.InventoryId)));
        }
    }
}
