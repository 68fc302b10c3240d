using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Modules.Inventory;
using Modules.Reward;
using UnityEngine;
using Xunit;

namespace Tests.Phases
{
    /// <summary>
    /// A board chest, the interactable a hero opens in the hero phase: it offers its action to a
    /// hero beside it, and opening it plays its animation, draws the loot of its rarity into the
    /// hero's inventory through the HUD's loot panel, and counts the chest as opened.
    /// </summary>
    public class InteractTests : PhasesGame
    {
        private const string Assets = @"
  ""Entities"": {""$type"": ""EntityDatabase"", ""database"": [
    {""id"": {""id"": ""ArtusCimber""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""ArtusCimber""}},
    {""id"": {""id"": ""Chest""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Chest""}}]},
  ""AttackSpells"": {""$type"": ""AttackSpellDatabase"", ""database"": []},
  ""SpellCards"": {""$type"": ""SpellCardDatabase"", ""database"": []},
  ""Potion"": {""$type"": ""ItemData"", ""id"": {""id"": ""Potion""}, ""nameLocId"": ""Items/Potion"", ""inventoryDestination"": ""CURRENT_HERO"",
    ""itemPrefab"": {""$type"": ""GameObject"", ""name"": ""Potion""}},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": {""$type"": ""ItemDatabase"", ""items"": [""Potion""]},
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [], ""heroPackSystemConfig"": {""packs"": []}},
  ""RewardModuleConfig"": {""$type"": ""RewardModuleConfig"",
    ""dungeonChestProbabilityTable"": {""$type"": ""ChestProbabilityTable"", ""chestProbabilities"": [{""chestRarity"": ""Rare"", ""probability"": 1}]},
    ""dungeonRarityLootTables"": [{""rarity"": ""Rare"", ""itemProbabilityTable"": {""$type"": ""ItemProbabilityTable"",
      ""itemProbabilities"": [{""itemId"": {""id"": ""Potion""}, ""probability"": 1, ""quantity"": 1}]}}],
    ""dungeonChestVisuals"": [{""rarity"": ""Rare"", ""visualAssetPath"": {""assetBundle"": ""phases"", ""assetName"": ""ChestVisual""}}],
    ""rarityLootTables"": [], ""craftingMatsLootTables"": [], ""chestItemIdLinks"": []},
  ""Chest"": {""$type"": ""GameObject"", ""name"": ""Chest"", ""components"": [
    {""$type"": ""RandomChestEntity"", ""id"": {""id"": ""Chest""}, ""teamId"": {""id"": ""Neutral""}, ""type"": ""Chest"", ""genericToolTipInfos"": {}}]},
  ""ChestVisual"": {""$type"": ""GameObject"", ""name"": ""ChestVisual"", ""components"": [
    {""$type"": ""Animator"", ""runtimeAnimatorController"": ""ChestAnimator""}, {""$type"": ""TriggerAnimationEvent""}, {""$type"": ""ChestVisualBehavior"", ""openedFX"": {""$ref"": ""FX""}}],
    ""children"": [{""name"": ""FX"", ""active"": false}]},
  ""ChestAnimator"": {""$type"": ""RuntimeAnimatorController"", ""name"": ""ChestAnimator"", ""states"": [
      {""name"": ""Closed"", ""length"": 1, ""loop"": true},
      {""name"": ""Open"", ""length"": 0.5, ""loop"": true, ""events"": [{""time"": 0.5, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""Opened""}]}],
    ""transitions"": [{""trigger"": ""Open"", ""to"": ""Open""}]},
";

        public InteractTests() : base(Assets)
        {
            Add<IRewardModule>(new RewardModule(Asset("RewardModuleConfig")));
        }

        [Fact]
        public void AHeroBesideAChestOpensIt_ItsLootGoesToTheHeroAndTheChestCountsAsOpened()
        {
            BaseHero hero = PlayHero(new SquareId(0, 0));
            var chest = Spawn<RandomChestEntity>("Chest", new SquareId(2, 0));
            Assert.True(EngineLoop.RunUntil(() => chest.Visual != null, 10));
            Assert.Empty(chest.GetAvailableActions(hero));

            // A step as HeroPhase.MoveOnPath takes it: the hero is moved, then the board told.
            hero.Position = board.GetPositionFromSquareId(new SquareId(1, 0));
            System.Func<IEnumerator> entered = board.MoveEntityToSquare(new SquareId(0, 0), new SquareId(1, 0), hero);
            if (entered != null)
                Run(entered());
            List<InteractableAction> actions = chest.GetAvailableActions(hero);
            Assert.Equal(EInteractableActionType.OPEN_CHEST, Assert.Single(actions).Type);
            Run(chest.ApplyInteraction(actions[0], hero));

            IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
            Assert.Equal(1, inventory.GetQuantity(new ItemId("Potion"), inventory.GetHeroInventoryId(EHero.ArtusCimber)));
            Assert.Equal(new[] { ERarity.Rare }, phases.ChestOpened);
            Assert.Empty(chest.GetAvailableActions(hero));
        }
    }
}
