using System.Reflection;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Adrenaline;
using Modules.AlbeTiaInput;
using Modules.GamePhases;
using Modules.GameSession;
using Modules.Inventory;
using Modules.Progression;
using Modules.Sound;
using TMPro;
using Tests.Progression;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using Xunit;

namespace Tests.Misc
{
    /// <summary>
    /// The in-game HUD shown as the board game's start shows it, with the panels its script binds:
    /// the gold and healing surge counters, the phase panel with the hero phase's end of turn
    /// button, and the end phase key it polls.
    /// </summary>
    public class HudTests : ProgressionGame
    {
        private const string Section = @"{""$type"": ""Animator""}, {""$type"": ""TriggerAnimationEvent""}, {""$type"": ""$TYPE"", ""animator"": {""$ref"": ""General/Phases/$NAME""}, ""animationEvent"": {""$ref"": ""General/Phases/$NAME""}";

        private static readonly string Assets = @"
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [], ""states"": [],
    ""screens"": [{""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""SaveSpinner""}},
      {""screen"": ""Hud"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""Hud""}}]},
  ""Gold"": {""$type"": ""ItemData"", ""id"": {""id"": ""Gold""}, ""type"": ""Currency"", ""isStackable"": true, ""itemPrefab"": ""Stack""},
  ""Stack"": {""$type"": ""GameObject"", ""name"": ""Stack"", ""components"": [{""$type"": ""Stackable""}]},
  ""ItemDatabase"": {""$type"": ""ItemDatabase"", ""items"": [""Gold""]},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": ""ItemDatabase"",
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [], ""heroPackSystemConfig"": {""packs"": []}},
  ""GameSessionModuleConfig"": {""$type"": ""GameSessionModuleConfig"", ""adrenalineConfig"": {""$type"": ""AdrenalineConfig"", ""xpPerGauge"": 10,
    ""adrenalineSteps"": [{""gaugeCount"": 1}], ""adrenalineStatus"": [], ""adrenalineStartingValues"": [{""difficulty"": 7, ""startValue"": 0}]}},
  ""InputConfig"": {""$type"": ""InputModuleConfig"", ""scrollWheelAxisName"": ""Mouse ScrollWheel"", ""inputLockImmunity"": [], ""groups"": [
    {""id"": ""EndPhase"", ""linkedInput"": [{""entryType"": ""keyboardMouse"", ""keyCode"": ""Space""}]}]},
  ""InputTranslations"": {""$type"": ""InputTranslationsConfig"", ""translations"": []},
  ""Hud"": {""$type"": ""GameObject"", ""name"": ""Hud"",
    ""components"": [{""$type"": ""Canvas""}, {""$type"": ""HudScreen"", ""lifeBarContainer"": {""$ref"": ""LifeBars""},
      ""goldNbTxt"": {""$ref"": ""General/Gold""}, ""healingSurgeNbTxt"": {""$ref"": ""General/Surges""}, ""adrenalinePanel"": {""$ref"": ""General/Adrenaline""},
      ""phasePanel"": {""$ref"": ""General/Phases""}, ""phaseBannerContainer"": {""$ref"": ""Banner""}, ""phaseBannerText"": {""$ref"": ""Banner/Text""},
      ""powerSelector"": {""$ref"": ""Player/Powers""}, ""inventoryPanel"": {""$ref"": ""Player/Inventory""},
      ""playerHud"": {""$ref"": ""Player""}, ""generalHud"": {""$ref"": ""General""}, ""characterHud"": {""$ref"": ""Character""}}],
    ""children"": [{""name"": ""LifeBars"", ""components"": [{""$type"": ""RectTransform""}]},
      {""name"": ""Banner"", ""children"": [{""name"": ""Text"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}]},
      {""name"": ""Character""},
      {""name"": ""Player"", ""children"": [{""name"": ""Powers"", ""components"": [{""$type"": ""PowerSelector"", ""slots"": [], ""powerSlots"": [], ""toolTipDisplayers"": []}]},
        {""name"": ""Inventory"", ""components"": [{""$type"": ""InventoryPanel"", ""items"": [], ""tutorialToolTip"": [], ""toolTipDisplayers"": []}]}]},
      {""name"": ""General"", ""children"": [{""name"": ""Gold"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
        {""name"": ""Surges"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
        {""name"": ""Adrenaline"", ""components"": [{""$type"": ""AdrenalinePanel"", ""toolTip"": {""$ref"": ""General/Adrenaline/Tip""}, ""activeFilledBar"": {""$ref"": ""General/Adrenaline/Bar""},
          ""filledBar"": {""$ref"": ""General/Adrenaline/Bar""}, ""barBackgrounds"": [], ""enabledBar"": [], ""disabledBar"": [], ""focusAnim"": {""$ref"": ""General/Adrenaline/Tip""}}],
          ""children"": [{""name"": ""Tip""}, {""name"": ""Bar"", ""components"": [{""$type"": ""Image""}]}]},
        {""name"": ""Phases"", ""components"": [{""$type"": ""PhasePanel"", ""phaseIcons"": [], ""heroPhasePanel"": {""$ref"": ""General/Phases/Hero""},
          ""explorationPhasePanel"": {""$ref"": ""General/Phases/Exploration""}, ""encounterPhasePanel"": {""$ref"": ""General/Phases/Encounter""},
          ""villainPhasePanel"": {""$ref"": ""General/Phases/Villain""}, ""encounterPulseIcon"": {""$ref"": ""General/Phases/Pulse""}}],
          ""children"": [
            {""name"": ""Hero"", ""components"": [" + Section.Replace("$TYPE", "HeroPhasePanelSection").Replace("$NAME", "Hero") + @", ""endOfTurnButton"": {""$ref"": ""General/Phases/Hero/EndTurn""},
              ""actionSelectionPanel"": {""$ref"": ""General/Phases/Hero/Actions""}, ""lootSelectionPanel"": {""$ref"": ""General/Phases/Hero/Loot""}, ""lootLayout"": {""$ref"": ""General/Phases/Hero/Loot""}}],
              ""children"": [{""name"": ""EndTurn"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""HudScreen""}, ""m_MethodName"": ""OnEndTurnClick""}]}}]},
                {""name"": ""Actions""}, {""name"": ""Loot""}]},
            {""name"": ""Exploration"", ""components"": [" + Section.Replace("$TYPE", "ExplorationPhasePanelSection").Replace("$NAME", "Exploration") + @"}]},
            {""name"": ""Encounter"", ""components"": [" + Section.Replace("$TYPE", "EncounterPhasePanelSection").Replace("$NAME", "Encounter") + @",
              ""powerSelector"": {""$ref"": ""General/Phases/Encounter/Powers""}, ""noSkillToInterruptObject"": {""$ref"": ""General/Phases/Encounter/NoSkill""}}],
              ""children"": [{""name"": ""Powers"", ""components"": [{""$type"": ""EncounterPowerSelector""}]}, {""name"": ""NoSkill""}]},
            {""name"": ""Villain"", ""components"": [" + Section.Replace("$TYPE", "VillainPhasePanelSection").Replace("$NAME", "Villain") + @"}]},
            {""name"": ""Pulse""}]}]}]}
";

        private HudScreen hud;

        public HudTests() : base(Assets)
        {
            Start();
        }

        protected override void AddModules()
        {
            AssetPath none = new AssetPath();
            RegisterOnly<ISoundModule>(new SoundModule(none));
            RegisterOnly<IProgressionModule>(new ProgressionModule(none));
            RegisterOnly<IGamePhasesModule>(new GamePhasesModule(none));
            Add<IInputModule>(new InputModule(Asset("InputConfig"), Asset("InputTranslations")));
            Add<IInventoryModule>(new InventoryModule(Asset("InventoryModuleConfig")));
            Add<IGameSessionModule>(new GameSessionModule(Asset("GameSessionModuleConfig")));
        }

        /// <summary>The HUD shown once the session has its adrenaline, as the board game's start leaves it.</summary>
        private void ShowHud()
        {
            var session = (GameSessionModule)GameEngine.Module<IGameSessionModule>();
            var config = (GameSessionModuleConfig)typeof(GameSessionModule).GetField("config", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(session);
            typeof(GameSessionModule).GetField("adrenaline", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(session, new AdrenalineSystem(config.AdrenalineConfig, session.Difficulty));
            Run(Screens.LoadScreen(EScreen.Hud));
            Run(Screens.ShowScreen(EScreen.Hud));
            hud = Screens.GetScreen<HudScreen>(EScreen.Hud);
        }

        private string Text(string path)
        {
            return hud.transform.Find(path).GetComponent<TextMeshProUGUI>().text;
        }

        private static void PressEndPhase()
        {
            Input.SimulateKeyDown(KeyCode.Space);
            EngineLoop.RunFrame();
        }

        [Fact]
        public void TheHudCountsGoldAndSurges_TheEndPhaseKeyEndsTheHeroTurnUnlessTheUiIsBlocked()
        {
            ShowHud();
            Assert.Equal("x2", Text("General/Surges"));
            GameEngine.Module<IInventoryModule>().AddItemToPlayerInventory(new ItemId("Gold"), 25);
            Assert.Equal("25", Text("General/Gold"));

            int turnsEnded = 0;
            hud.OnEndTurnButtonClickEvent += () => turnsEnded++;
            PressEndPhase();
            Assert.Equal(0, turnsEnded);

            Run(hud.SetPhase(EPhase.Hero_Phase));
            Assert.True(hud.transform.Find("Banner").gameObject.activeSelf);
            PressEndPhase();
            Assert.Equal(1, turnsEnded);

            hud.ToggleUIBlock(true);
            PressEndPhase();
            Assert.Equal(1, turnsEnded);
        }
    }
}
