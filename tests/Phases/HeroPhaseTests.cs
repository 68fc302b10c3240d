using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Inventory;
using Modules.Character;
using Modules.GamePhases;
using Xunit;

namespace Tests.Phases
{
    /// <summary>
    /// The hero phase's own part of a power or an item: the action tokens it hands out and spends,
    /// which decide whether a power's cost can be paid; a power's charges, spent on use and given
    /// back by a recharge; and a used item taken from the hero's inventory.
    /// </summary>
    public class HeroPhaseTests : PhasesGame
    {
        private const string Assets = @"
  ""Entities"": {""$type"": ""EntityDatabase"", ""database"": [
    {""id"": {""id"": ""ArtusCimber""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""ArtusCimber""}}]},
  ""SpellCards"": {""$type"": ""SpellCardDatabase"", ""database"": []},
  ""Potion"": {""$type"": ""ItemData"", ""id"": {""id"": ""Potion""}, ""attackSpellId"": {""id"": ""Drink""}, ""isConsumable"": true, ""inventoryDestination"": ""CURRENT_HERO"",
    ""itemPrefab"": {""$type"": ""GameObject"", ""name"": ""Potion""}},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": {""$type"": ""ItemDatabase"", ""items"": [""Potion""]},
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [], ""heroPackSystemConfig"": {""packs"": []}},
  ""AttackSpells"": {""$type"": ""AttackSpellDatabase"", ""database"": [
    {""id"": {""id"": ""Cleave""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Cleave""}},
    {""id"": {""id"": ""Drink""}, ""assetPath"": {""assetBundle"": ""phases"", ""assetName"": ""Drink""}}]},
  ""Drink"": {""$type"": ""GameObject"", ""name"": ""Drink"",
    ""components"": [{""$type"": ""HeroAttackSpell"", ""id"": {""id"": ""Drink""}, ""charges"": -1, ""autoHit"": true, ""autoCastOnSelf"": true, ""isItemSpell"": true,
      ""targetValidation"": [], ""baseEffects"": [], ""missEffects"": [], ""hitEffects"": [], ""critEffects"": [], ""availability"": []}]},
  ""Cleave"": {""$type"": ""GameObject"", ""name"": ""Cleave"",
    ""components"": [{""$type"": ""HeroAttackSpell"", ""id"": {""id"": ""Cleave""}, ""charges"": 1, ""autoHit"": true, ""noTarget"": true,
      ""cost"": [{""costType"": ""AttackAction"", ""costQuantity"": 1}],
      ""targetValidation"": [], ""baseEffects"": [], ""missEffects"": [], ""hitEffects"": [], ""critEffects"": [], ""availability"": []}]}
";

        public HeroPhaseTests() : base(Assets)
        {
        }

        [Fact]
        public void AMoveSpendsTheMoveTokenFirst_APowerCostsAnActionToken_ItsChargeComesBackOnARecharge()
        {
            BaseHero hero = PlayHero(new SquareId(0, 0));
            Run(hero.LoadSpells(new ReadOnlyCollection<AttackSpellId>(new[] { new AttackSpellId("Cleave") })));
            var phase = new HeroPhase(phases);
            SetCurrentPhase(phase);
            var used = new List<ActionTokenType>();
            phase.OnActionTokenUsedEvent += (token, type) => used.Add(token.Type);
            Assert.False(hero.CanUseSpell(new AttackSpellId("Cleave")));

            // The pair StartNextHeroPhase hands out.
            phase.AddActions(1, ActionTokenType.Move);
            phase.AddActions(1, ActionTokenType.MoveOrAction);
            Assert.True(hero.CanUseSpell(new AttackSpellId("Cleave")));
            phase.RemoveOneActionTokenOfType(new[] { ActionTokenType.Move, ActionTokenType.MoveOrAction }, 1);
            Assert.True(hero.CanUseSpell(new AttackSpellId("Cleave")));
            phase.RemoveOneActionTokenOfType(new[] { ActionTokenType.Action, ActionTokenType.MoveOrAction }, 1);
            Assert.Equal(new[] { ActionTokenType.Move, ActionTokenType.MoveOrAction }, used);
            Assert.False(hero.CanUseSpell(new AttackSpellId("Cleave")));

            phase.AddActions(1, ActionTokenType.Action);
            Run(hero.GetUsableAttackSpellById(new AttackSpellId("Cleave")).UseAttackSpell(hero, new List<IEntity>()));
            Assert.False(hero.CanUseSpell(new AttackSpellId("Cleave")));
            Assert.True(hero.RechargePower(new AttackSpellId("Cleave")));
            Assert.True(hero.CanUseSpell(new AttackSpellId("Cleave")));
            Assert.False(hero.RechargePower(new AttackSpellId("Cleave")));
        }

        [Fact]
        public void EachCastOfAnUnlimitedItemSpellTakesOneItemFromTheHero()
        {
            BaseHero hero = PlayHero(new SquareId(0, 0));
            IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
            InventoryId heroInventory = inventory.GetHeroInventoryId(EHero.ArtusCimber);
            inventory.AddItemToInventory(new ItemId("Potion"), heroInventory, 2);
            Run(hero.LoadItemSpells(inventory.GetItemSpellsForHero(EHero.ArtusCimber)));
            var phase = new HeroPhase(phases);
            SetCurrentPhase(phase);
            MethodInfo removeUsedItem = typeof(HeroPhase).GetMethod("RemoveUsedItemFromCurrentHero", BindingFlags.NonPublic | BindingFlags.Instance);

            for (int left = 1; left >= 0; left--)
            {
                // What OnItemClick and ActivatePowerOnSquare do with the potion.
                Assert.True(hero.SetCurrentItemAttackSpell(new AttackSpellId("Drink"), inventory.GetItemData(new ItemId("Potion"))));
                Assert.True(hero.CurrentAttackSpell.Available);
                Run(hero.CurrentAttackSpell.UseAttackSpell(hero, new List<IEntity> { hero }));
                removeUsedItem.Invoke(phase, null);
                Assert.Equal(left, inventory.GetQuantity(new ItemId("Potion"), heroInventory));
            }
        }
    }
}
