using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Achievement;
using Modules.AlbeTiaInput;
using Modules.AttackSpell;
using Modules.Camera;
using Modules.Character;
using Modules.Database;
using Modules.Entity;
using Modules.GamePhases;
using Modules.GameSession;
using Modules.Inventory;
using Modules.Progression;
using Modules.Save;
using Modules.Screen;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using Xunit;

namespace Tests.Characters
{
    /// <summary>
    /// A hero's attack spell on a monster, through the modules a character's Awake and damage path
    /// read: the entities come from the entity module, the spell and the status from the
    /// databases, the damage shows as HUD floating text through the camera, and the kill reward
    /// goes to the player's experience and the session's adrenaline gauge on the HUD.
    /// </summary>
    public class CombatTests : TestGame
    {
        private static readonly string Bundle = @"{""$bundle"": {
  ""SaveModuleConfig"": {""$type"": ""SaveModuleConfig""},
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [], ""states"": [],
    ""screens"": [{""screen"": ""Hud"", ""prefab"": {""assetBundle"": ""combat"", ""assetName"": ""Hud""}},
      {""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""combat"", ""assetName"": ""SaveSpinner""}}]},
  " + SaveSpinnerAsset + @"
  ""Hud"": {""$type"": ""GameObject"", ""name"": ""Hud"", ""components"": [{""$type"": ""HudScreen"", ""floatingTextSystem"": {""$ref"": ""Texts""}, ""powerSelector"": {""$ref"": ""Powers""},
      ""inventoryPanel"": {""$ref"": ""Inventory""}, ""adrenalinePanel"": {""$ref"": ""Adrenaline""}, ""lifeBarContainer"": {""$ref"": ""LifeBars""}, ""playerHud"": {""$ref"": ""Player""}, ""characterHud"": {""$ref"": ""Character""},
      ""phasePanel"": {""$ref"": ""Phases""}}],
    ""children"": [{""name"": ""Texts"", ""components"": [{""$type"": ""FloatingTextSystem"", ""itemPrefab"": ""FloatingText""}]},
      {""name"": ""Powers"", ""components"": [{""$type"": ""ContentSizeFitter""}, {""$type"": ""PowerSelector"", ""sizeFitter"": {""$ref"": ""Powers""}, ""slots"": [], ""powerSlots"": [], ""toolTipDisplayers"": []}]},
      {""name"": ""Inventory"", ""components"": [{""$type"": ""InventoryPanel"", ""items"": [], ""tutorialToolTip"": [], ""toolTipDisplayers"": []}]},
      {""name"": ""LifeBars"", ""components"": [{""$type"": ""RectTransform""}]}, {""name"": ""Player""}, {""name"": ""Character""},
      {""name"": ""Phases"", ""components"": [{""$type"": ""PhasePanel"", ""phaseIcons"": [], ""heroPhasePanel"": {""$ref"": ""Phases/Hero""}, ""explorationPhasePanel"": {""$ref"": ""Phases/Exploration""},
          ""encounterPhasePanel"": {""$ref"": ""Phases/Encounter""}, ""villainPhasePanel"": {""$ref"": ""Phases/Villain""}, ""encounterPulseIcon"": {""$ref"": ""Phases/Pulse""}}],
        ""children"": [{""name"": ""Pulse""},
          {""name"": ""Hero"", ""components"": [{""$type"": ""TriggerAnimationEvent""}, {""$type"": ""HeroPhasePanelSection"", ""animationEvent"": {""$ref"": ""Phases/Hero""},
            ""actionSelectionPanel"": {""$ref"": ""Phases/Hero/Actions""}, ""lootSelectionPanel"": {""$ref"": ""Phases/Hero/Loot""}, ""lootLayout"": {""$ref"": ""Phases/Hero/Loot""}}],
            ""children"": [{""name"": ""Actions""}, {""name"": ""Loot""}]},
          {""name"": ""Exploration"", ""components"": [{""$type"": ""TriggerAnimationEvent""}, {""$type"": ""ExplorationPhasePanelSection"", ""animationEvent"": {""$ref"": ""Phases/Exploration""}}]},
          {""name"": ""Encounter"", ""components"": [{""$type"": ""TriggerAnimationEvent""}, {""$type"": ""EncounterPhasePanelSection"", ""animationEvent"": {""$ref"": ""Phases/Encounter""},
            ""powerSelector"": {""$ref"": ""Phases/Encounter/Powers""}, ""noSkillToInterruptObject"": {""$ref"": ""Phases/Encounter/NoSkill""}}],
            ""children"": [{""name"": ""Powers"", ""components"": [{""$type"": ""EncounterPowerSelector""}]}, {""name"": ""NoSkill""}]},
          {""name"": ""Villain"", ""components"": [{""$type"": ""TriggerAnimationEvent""}, {""$type"": ""VillainPhasePanelSection"", ""animationEvent"": {""$ref"": ""Phases/Villain""}}]}]},
      {""name"": ""Adrenaline"", ""components"": [{""$type"": ""AdrenalinePanel"", ""toolTip"": {""$ref"": ""Adrenaline/ToolTip""}, ""activeFilledBar"": {""$ref"": ""Adrenaline/Active""}, ""filledBar"": {""$ref"": ""Adrenaline/Filled""},
          ""barBackgrounds"": [], ""enabledBar"": [], ""disabledBar"": [], ""focusAnim"": {""$ref"": ""Adrenaline/Focus""}}],
        ""children"": [{""name"": ""ToolTip""}, {""name"": ""Focus""}, {""name"": ""Active"", ""components"": [{""$type"": ""Image""}]}, {""name"": ""Filled"", ""components"": [{""$type"": ""Image""}]}]}]},
  " + FloatingTextAsset + @"
  " + CameraAssets("combat") + @"
  ""EntityModuleConfig"": {""$type"": ""EntityModuleConfig"", ""monsterConfigs"": [],
    ""entityDatabase"": {""assetBundle"": ""combat"", ""assetName"": ""Entities""},
    ""heroConfigs"": " + HeroConfigs + @"},
  " + NoSpellsAsset + @"
  ""Entities"": {""$type"": ""EntityDatabase"", ""database"": [
    {""id"": {""id"": ""Squire""}, ""assetPath"": {""assetBundle"": ""combat"", ""assetName"": ""Squire""}},
    {""id"": {""id"": ""Goblin""}, ""assetPath"": {""assetBundle"": ""combat"", ""assetName"": ""Goblin""}}]},
  " + ProgressionAsset + @"
  ""GameSessionModuleConfig"": {""$type"": ""GameSessionModuleConfig"", ""adrenalineConfig"": ""Adrenaline""},
  ""Adrenaline"": {""$type"": ""AdrenalineConfig"", ""xpPerGauge"": 10, ""adrenalineStatus"": [],
    ""adrenalineSteps"": [{""gaugeCount"": 1, ""adrenalineDuration"": 1}, {""gaugeCount"": 2, ""adrenalineDuration"": 3}],
    ""adrenalineStartingValues"": [{""startValue"": 0, ""difficulty"": ""Normal, Hard, Horrific""}]},
  ""GamePhasesModuleConfig"": {""$type"": ""GamePhasesModuleConfig""},
  ""ItemDatabase"": {""$type"": ""ItemDatabase"", ""items"": []},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": ""ItemDatabase"",
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [], ""heroPackSystemConfig"": {""packs"": []}},
  ""AchievementModuleConfig"": {""$type"": ""AchievementModuleConfig""},
  " + DatabasesAssets("combat") + @"
  ""SpellCards"": {""$type"": ""SpellCardDatabase"", ""database"": []},
  ""AttackSpells"": {""$type"": ""AttackSpellDatabase"", ""database"": [
    {""id"": {""id"": ""Slash""}, ""assetPath"": {""assetBundle"": ""combat"", ""assetName"": ""Slash""}}]},
  ""Statuses"": {""$type"": ""StatusDatabase"", ""database"": [
    {""statusDataId"": {""id"": ""ShieldWall""}, ""assetPath"": {""assetBundle"": ""combat"", ""assetName"": ""ShieldWall""}}]},
  ""Slash"": {""$type"": ""GameObject"", ""name"": ""Slash"",
    ""components"": [{""$type"": ""AttackSpell"", ""id"": {""id"": ""Slash""}, ""targetValidation"": [], ""baseEffects"": [], ""missEffects"": [],
      ""hitEffects"": [{""$ref"": ""Damage""}], ""critEffects"": [{""$ref"": ""Damage""}]}],
    ""children"": [{""name"": ""Damage"", ""components"": [{""$type"": ""ApplyDamage"", ""entity"": ""Target"", ""damage"": 6, ""attackTags"": ""Melee""}]}]},
  ""ShieldWall"": {""$type"": ""GameObject"", ""name"": ""ShieldWall"", ""components"": [
    {""$type"": ""StatusData"", ""id"": {""id"": ""ShieldWall""}, ""duration"": 3, ""hideStatus"": true},
    {""$type"": ""CompositeStatus""},
    {""$type"": ""BlockDamageStatusEffect"", ""attackTagsToMatch"": ""Melee""}]},
  " + HeroStatsAsset + @"
  ""GoblinStats"": {""$type"": ""DefaultStatsSet"", ""stats"": [
    {""stat"": ""HitPoints"", ""value"": 6, ""min"": 0, ""max"": 6},
    {""stat"": ""ArmorClass"", ""value"": 10, ""min"": 0, ""max"": 100}]},
  ""Squire"": {""$type"": ""GameObject"", ""name"": ""Squire"", ""components"": [
    {""$type"": ""StatsSystem"", ""defaultStatsSets"": [""HeroStats""]},
    {""$type"": ""BaseHero"", ""id"": {""id"": ""Squire""}, ""teamId"": {""id"": ""Heroes""}, ""type"": ""Hero"", ""genericToolTipInfos"": {}}]},
  ""Goblin"": {""$type"": ""GameObject"", ""name"": ""Goblin"", ""components"": [
    {""$type"": ""StatsSystem"", ""defaultStatsSets"": [""GoblinStats""]},
    {""$type"": ""BaseMonster"", ""id"": {""id"": ""Goblin""}, ""teamId"": {""id"": ""Monsters""}, ""type"": ""Monster"", ""genericToolTipInfos"": {},
      ""killReward"": {""exp"": 15, ""gold"": 0}}]}
}}";

        public CombatTests() : base("combat")
        {
            LinkShippedResources();
            WriteLocalCopy(Bundle);
            StartEngine();

            Add<ISaveModule>(new SaveModule(Asset("SaveModuleConfig")));
            Add<IInventoryModule>(new InventoryModule(Asset("InventoryModuleConfig")));
            Add<IEntityModule>(new EntityModule(Asset("EntityModuleConfig")));
            Add<IProgressionModule>(new ProgressionModule(Asset("ProgressionModuleConfig")));
            Add<IDatabasesHolder>(new DatabasesHolder(Asset("DatabasesHolderConfig")));
            Add<IScreenModule>(new ScreenModule(Asset("ScreenModuleConfig")));
            Add<ICameraModule>(new CameraModule(Asset("CameraModuleConfig")));
            Run(GameEngine.Module<IScreenModule>().LoadScreen(EScreen.SaveSpinner));
            // A board game's own modules, out of a quest: the session keeps its default difficulty,
            // the phases have no party, and the achievements only look at a natural 20, which no
            // roll here gives.
            Add<IGameSessionModule>(new GameSessionModule(Asset("GameSessionModuleConfig")));
            Register<IGamePhasesModule>(new GamePhasesModule(Asset("GamePhasesModuleConfig")));
            Register<IAchievementModule>(new AchievementModule(Asset("AchievementModuleConfig")));
            Register<IInputModule>(new InputModule(null, null));

            // As GameSessionModule.InitGame and HideLoadingScreen leave a board game: the quest's
            // adrenaline gauge (set in the private InitGame, whose other steps load the board),
            // then the HUD shown.
            StartAdrenaline();
            Run(GameEngine.Module<IScreenModule>().ShowScreen(EScreen.Hud));
        }

        private static T Spawn<T>(string id) where T : BaseCharacter
        {
            IEntityRequest request = GameEngine.Module<IEntityModule>().GetEntityRequest(id);
            Run(request);
            return (T)request.entity;
        }

        [Fact]
        public void TheDieDecidesTheHit_AShieldStatusBlocksTheDamage_TheKillingBlowRaisesOnDieAndGrantsTheKillReward()
        {
            BaseHero hero = Spawn<BaseHero>("Squire");
            BaseMonster goblin = Spawn<BaseMonster>("Goblin");
            IAttackSpellRequest slash = GameEngine.Module<IDatabasesHolder>().GetAttackSpellRequest("Slash");
            Run(slash);

            var results = new List<EHitResult>();
            hero.OnAfterSpellUsed += (spell, result) => results.Add(result);
            var damages = new List<int>();
            goblin.OnDamageReceived += (roll, damage, source, tags) => damages.Add(damage);
            IEntity killer = null;
            goblin.OnDie += (dead, source) => killer = source;

            Run(goblin.ReceiveStatus(new StatusDataId("ShieldWall"), goblin));
            // This seed rolls 6, then 14 and 18 against the goblin's armour of 10.
            UnityEngine.Random.InitState(3);
            Run(slash.attackSpell.UseAttackSpell(hero, new List<IEntity> { goblin }));
            Run(slash.attackSpell.UseAttackSpell(hero, new List<IEntity> { goblin }));
            Assert.Equal(new[] { EHitResult.Miss, EHitResult.Hit }, results);
            Assert.Equal(new[] { 0 }, damages);
            Assert.Null(killer);

            goblin.RemoveStatus(new StatusDataId("ShieldWall"));
            Run(slash.attackSpell.UseAttackSpell(hero, new List<IEntity> { goblin }));

            Assert.Equal(new[] { 0, 6 }, damages);
            Assert.True(goblin.IsDead());
            Assert.Same(hero, killer);
            // The goblin's kill reward: its XP to the player, and as much to the party's gauge,
            // which the HUD shows filled to half of its 30.
            Assert.Equal(15, GameEngine.Module<IProgressionModule>().PlayerProgression.Experience);
            Assert.Equal(15, GameEngine.Module<IGameSessionModule>().GetAdrenalineInfo().adrenaline);
            Assert.Equal(0.5f, GameObject.Find("Hud(Clone)/Adrenaline/Filled").GetComponent<UnityEngine.UI.Image>().fillAmount);
        }
    }
}
