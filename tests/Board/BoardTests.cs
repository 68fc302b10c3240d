using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
using Modules.Traps;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Tests.Board
{
    using Xunit;

    /// <summary>
    /// The rules of a quest's board game that Quest_01's shipped board can't show, from a small
    /// tile database and a party of two, as GameSessionModule starts it (GamePhasesModule.InitGame,
    /// then the HUD shown): a walk around enemies, the traps' rolls, the warning trap, the
    /// adrenaline gauge, the healing surges and the current objective; the quest played from the
    /// map is QuestPlayTests'.
    /// </summary>
    public class BoardTests : TestGame
    {
        internal static readonly string Bundle = @"{""$bundle"": {
  ""SaveModuleConfig"": {""$type"": ""SaveModuleConfig""},
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [], ""states"": [],
    ""cursorSwitchSystemConfig"": {""$type"": ""CursorSwitchSystemConfig"", ""actions"": [{""cursorType"": ""Default"", ""cursorTexture"": {""$type"": ""Texture2D""}},
      {""cursorType"": ""Movement"", ""cursorTexture"": {""$type"": ""Texture2D""}}, {""cursorType"": ""DblMovement"", ""cursorTexture"": {""$type"": ""Texture2D""}},
      {""cursorType"": ""Interract"", ""cursorTexture"": {""$type"": ""Texture2D""}}, {""cursorType"": ""Attack"", ""cursorTexture"": {""$type"": ""Texture2D""}}]},
    ""screens"": [{""screen"": ""Hud"", ""prefab"": {""assetBundle"": ""board"", ""assetName"": ""Hud""}},
      {""screen"": ""Narrative"", ""prefab"": {""assetBundle"": ""board"", ""assetName"": ""Narrative""}},
      {""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""board"", ""assetName"": ""SaveSpinner""}}]},
  " + SaveSpinnerAsset + @"
  ""Hud"": {""$type"": ""GameObject"", ""name"": ""Hud"", ""components"": [{""$type"": ""Canvas""}, {""$type"": ""HudScreen"", ""floatingTextSystem"": {""$ref"": ""Texts""}, ""powerSelector"": {""$ref"": ""Powers""},
      ""gameOverVictory"": {""$ref"": ""Victory""}, ""gameOverDefeat"": {""$ref"": ""Defeat""}, ""generalHud"": {""$ref"": ""General""}, ""playerHud"": {""$ref"": ""Player""}, ""characterHud"": {""$ref"": ""Character""},
      ""phasePanel"": {""$ref"": ""Phases""}, ""phaseBannerText"": {""$ref"": ""Banner""}, ""heroIcon"": {""$ref"": ""HeroIcon""}, ""inventoryPanel"": {""$ref"": ""Inventory""},
      ""adrenalinePanel"": {""$ref"": ""Adrenaline""}, ""lifeBarContainer"": {""$ref"": ""LifeBars""}, ""healingSurgeNbTxt"": {""$ref"": ""Surges""}, ""healingSurgeHint"": {""$ref"": ""SurgeHint""}}],
    ""children"": [{""name"": ""Victory"", ""active"": false}, {""name"": ""Defeat"", ""active"": false}, {""name"": ""General""}, {""name"": ""Player""}, {""name"": ""Character""},
      {""name"": ""Banner"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
      {""name"": ""Surges"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
      {""name"": ""SurgeHint"", ""components"": [{""$type"": ""TutorialToolTipDisplayer"", ""toolTip"": {""$ref"": ""SurgeHint/ToolTip""}, ""title"": {""$ref"": ""SurgeHint/ToolTip""}, ""text"": {""$ref"": ""SurgeHint/ToolTip""}}],
        ""children"": [{""name"": ""ToolTip"", ""active"": false, ""components"": [{""$type"": ""TextMeshProUGUI""}]}]},
      {""name"": ""LifeBars"", ""components"": [{""$type"": ""RectTransform""}]},
      {""name"": ""HeroIcon"", ""components"": [{""$type"": ""Image""}, {""$type"": ""HeroIcon""}]},
      {""name"": ""Inventory"", ""components"": [{""$type"": ""InventoryPanel"", ""items"": [], ""tutorialToolTip"": [], ""toolTipDisplayers"": []}]},
      {""name"": ""Adrenaline"", ""components"": [{""$type"": ""AdrenalinePanel"", ""toolTip"": {""$ref"": ""Adrenaline/ToolTip""}, ""activeFilledBar"": {""$ref"": ""Adrenaline/Active""}, ""filledBar"": {""$ref"": ""Adrenaline/Filled""},
          ""barBackgrounds"": [], ""enabledBar"": [], ""disabledBar"": [], ""focusAnim"": {""$ref"": ""Adrenaline/Focus""}}],
        ""children"": [{""name"": ""ToolTip""}, {""name"": ""Focus""}, {""name"": ""Active"", ""components"": [{""$type"": ""Image""}]}, {""name"": ""Filled"", ""components"": [{""$type"": ""Image""}]},
          {""name"": ""Activate"", ""components"": [{""$type"": ""Image""}, {""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""Adrenaline"", ""$component"": ""AdrenalinePanel""}, ""m_MethodName"": ""OnActivateAdrenaline""}]}}]}]},
      {""name"": ""Phases"", ""components"": [{""$type"": ""PhasePanel"", ""phaseIcons"": [], ""heroPhasePanel"": {""$ref"": ""Phases/Hero""}, ""explorationPhasePanel"": {""$ref"": ""Phases/Exploration""},
          ""encounterPhasePanel"": {""$ref"": ""Phases/Encounter""}, ""villainPhasePanel"": {""$ref"": ""Phases/Villain""}, ""encounterPulseIcon"": {""$ref"": ""Phases/Pulse""}}],
        ""children"": [{""name"": ""Pulse""},
          {""name"": ""Hero"", ""components"": [{""$type"": ""Animator""}, {""$type"": ""TriggerAnimationEvent""},
            {""$type"": ""HeroPhasePanelSection"", ""animator"": {""$ref"": ""Phases/Hero""}, ""animationEvent"": {""$ref"": ""Phases/Hero""}, ""tokenLayout"": {""$ref"": ""Phases/Hero/Tokens""}, ""tokenPrefab"": ""Token"",
              ""moveVisual"": {""$ref"": ""Phases/Hero/Move""}, ""actionVisual"": {""$ref"": ""Phases/Hero/Action""}, ""endOfTurnButton"": {""$ref"": ""Phases/Hero/EndTurn""},
              ""actionSelectionPanel"": {""$ref"": ""Phases/Hero/Actions""}, ""lootSelectionPanel"": {""$ref"": ""Phases/Hero/Loot""}, ""lootLayout"": {""$ref"": ""Phases/Hero/Loot""}}],
            ""children"": [{""name"": ""Tokens""}, {""name"": ""Actions""}, {""name"": ""Loot""},
              {""name"": ""Move"", ""components"": [{""$type"": ""Image""}, {""$type"": ""PhaseActionVisual"", ""icon"": {""$ref"": ""Phases/Hero/Move""}}]},
              {""name"": ""Action"", ""components"": [{""$type"": ""Image""}, {""$type"": ""PhaseActionVisual"", ""icon"": {""$ref"": ""Phases/Hero/Action""}}]},
              {""name"": ""EndTurn"", ""components"": [{""$type"": ""Image""}, {""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""HudScreen""}, ""m_MethodName"": ""OnEndTurnClick""}]}}]}]},
          {""name"": ""Exploration"", ""components"": [{""$type"": ""Animator""}, {""$type"": ""TriggerAnimationEvent""},
            {""$type"": ""ExplorationPhasePanelSection"", ""animator"": {""$ref"": ""Phases/Exploration""}, ""animationEvent"": {""$ref"": ""Phases/Exploration""},
              ""noDiscoveryObject"": {""$ref"": ""Phases/Exploration/None""}, ""normalTileObject"": {""$ref"": ""Phases/Exploration/Normal""}, ""hardTileObject"": {""$ref"": ""Phases/Exploration/Hard""}}],
            ""children"": [{""name"": ""None""}, {""name"": ""Normal""}, {""name"": ""Hard""}]},
          {""name"": ""Encounter"", ""components"": [{""$type"": ""Animator""}, {""$type"": ""TriggerAnimationEvent""},
            {""$type"": ""EncounterPhasePanelSection"", ""animator"": {""$ref"": ""Phases/Encounter""}, ""animationEvent"": {""$ref"": ""Phases/Encounter""},
              ""powerSelector"": {""$ref"": ""Phases/Encounter/Powers""}, ""noSkillToInterruptObject"": {""$ref"": ""Phases/Encounter/NoSkill""}}],
            ""children"": [{""name"": ""Powers"", ""components"": [{""$type"": ""EncounterPowerSelector""}]}, {""name"": ""NoSkill""}]},
          {""name"": ""Villain"", ""components"": [{""$type"": ""Animator""}, {""$type"": ""TriggerAnimationEvent""},
            {""$type"": ""VillainPhasePanelSection"", ""animator"": {""$ref"": ""Phases/Villain""}, ""animationEvent"": {""$ref"": ""Phases/Villain""}}]}]},
      {""name"": ""Texts"", ""components"": [{""$type"": ""FloatingTextSystem"", ""itemPrefab"": ""FloatingText""}]},
      {""name"": ""Powers"", ""components"": [{""$type"": ""ContentSizeFitter""}, {""$type"": ""PowerSelector"", ""sizeFitter"": {""$ref"": ""Powers""}, ""slots"": [], ""powerSlots"": [], ""toolTipDisplayers"": []}]}]},
  ""Narrative"": {""$type"": ""GameObject"", ""name"": ""Narrative"", ""components"": [{""$type"": ""Canvas""},
      {""$type"": ""Animator"", ""runtimeAnimatorController"": ""NarrativeAnimator"", ""updateMode"": ""UnscaledTime""}, {""$type"": ""TriggerAnimationEvent""},
      {""$type"": ""NarrativeScreen"", ""mainAnimator"": {""$ref"": """"}, ""narrativeText"": {""$ref"": ""Text""}, ""blocker"": {""$ref"": ""Blocker""}, ""tellerImage"": {""$ref"": ""Teller""},
        ""paperImage"": {""$ref"": ""Paper""}, ""centeredNarrativeText"": {""$ref"": ""Centered""}, ""tellerNameText"": {""$ref"": ""TellerName""}, ""tellers"": []}],
    ""children"": [{""name"": ""Blocker""}, {""name"": ""Teller"", ""components"": [{""$type"": ""Image""}]}, {""name"": ""Paper"", ""components"": [{""$type"": ""Image""}]},
      {""name"": ""Text"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}, {""name"": ""Centered"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
      {""name"": ""TellerName"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}]},
  ""NarrativeAnimator"": {""$type"": ""RuntimeAnimatorController"", ""defaultState"": ""Hidden"", ""states"": [{""name"": ""Hidden"", ""length"": 1, ""loop"": true},
    {""name"": ""Intro"", ""length"": 0.3, ""next"": ""Idle"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""IntroEnd""}]},
    {""name"": ""Idle"", ""length"": 1, ""loop"": true},
    {""name"": ""Outro"", ""length"": 0.3, ""next"": ""Hidden"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""OutroEnd""}]}],
    ""transitions"": [{""trigger"": ""Intro"", ""to"": ""Intro""}, {""trigger"": ""Outro"", ""to"": ""Outro""}]},
  ""Token"": {""$type"": ""GameObject"", ""name"": ""Token"", ""components"": [{""$type"": ""Image""}, {""$type"": ""Animator""}, {""$type"": ""PhaseIcon"", ""icon"": {""$ref"": """"}, ""animator"": {""$ref"": """"}}]},
  ""IconModuleConfig"": {""$type"": ""IconModuleConfig"", ""iconDatabase"": {""assetBundle"": ""board"", ""assetName"": ""Icons""}},
  ""Icons"": {""$type"": ""IconDatabase"", ""icons"": [{""id"": ""Hero"", ""iconPath"": {""assetBundle"": ""board"", ""assetName"": ""HeroSprite""}}]},
  ""HeroSprite"": {""$type"": ""Sprite""},
  ""InputModuleConfig"": {""$type"": ""InputModuleConfig"", ""scrollWheelAxisName"": ""Mouse ScrollWheel"", ""inputLockImmunity"": [], ""groups"": [
    {""id"": ""EndPhase"", ""linkedInput"": [{""entryType"": ""keyboardMouse"", ""keyCode"": ""Space""}]},
    {""id"": ""CancelSpell"", ""linkedInput"": [{""entryType"": ""keyboardMouse"", ""keyCode"": ""Mouse1""}]},
    {""id"": ""Pause"", ""linkedInput"": [{""entryType"": ""keyboardMouse"", ""keyCode"": ""Escape""}]}]},
  ""InputTranslations"": {""$type"": ""InputTranslationsConfig"", ""translations"": []},
  " + FloatingTextAsset + @"
  ""CameraModuleConfig"": {""$type"": ""CameraModuleConfig"", ""cameraPrefab"": {""assetBundle"": ""board"", ""assetName"": ""GameCamera""}, ""planeConfig"": {}, ""shakes"": []},
  ""GameCamera"": {""$type"": ""GameObject"", ""name"": ""GameCamera"",
    ""components"": [{""$type"": ""GameCamera"", ""holder"": {""$ref"": ""Holder""}, ""support"": {""$ref"": ""Holder/Support""}, ""gameCamera"": {""$ref"": ""Holder/Support/Camera""}}],
    ""children"": [{""name"": ""Holder"", ""children"": [{""name"": ""Support"", ""children"": [{""name"": ""Camera"", ""tag"": ""MainCamera"", ""components"": [{""$type"": ""Camera""}]}]}]}]},
  " + DatabasesAssets("board") + @"
  ""SpellCards"": {""$type"": ""SpellCardDatabase"", ""database"": []},
  ""AttackSpells"": {""$type"": ""AttackSpellDatabase"", ""database"": []},
  ""Statuses"": {""$type"": ""StatusDatabase"", ""database"": [
    {""statusDataId"": {""id"": ""ArtusCimberRush""}, ""assetPath"": {""assetBundle"": ""board"", ""assetName"": ""ArtusCimberRush""}},
    {""statusDataId"": {""id"": ""DragonbaitRush""}, ""assetPath"": {""assetBundle"": ""board"", ""assetName"": ""DragonbaitRush""}}]},
  ""ArtusCimberRush"": {""$type"": ""GameObject"", ""name"": ""ArtusCimberRush"", ""components"": [
    {""$type"": ""StatusData"", ""id"": {""id"": ""ArtusCimberRush""}, ""duration"": 1, ""hideStatus"": true}, {""$type"": ""CompositeStatus""}]},
  ""DragonbaitRush"": {""$type"": ""GameObject"", ""name"": ""DragonbaitRush"", ""components"": [
    {""$type"": ""StatusData"", ""id"": {""id"": ""DragonbaitRush""}, ""duration"": 1, ""hideStatus"": true}, {""$type"": ""CompositeStatus""}]},
  ""SoundModuleConfig"": {""$type"": ""SoundModuleConfig"", ""sounds"": []},
  ""Adrenaline"": {""$type"": ""AdrenalineConfig"", ""xpPerGauge"": 10,
    ""adrenalineStatus"": [{""heroId"": {""id"": ""ArtusCimber""}, ""adrenalineStatus"": {""id"": ""ArtusCimberRush""}}, {""heroId"": {""id"": ""Dragonbait""}, ""adrenalineStatus"": {""id"": ""DragonbaitRush""}}],
    ""adrenalineSteps"": [{""gaugeCount"": 1, ""adrenalineDuration"": 1}, {""gaugeCount"": 2, ""adrenalineDuration"": 3}],
    ""adrenalineStartingValues"": [{""startValue"": 0, ""difficulty"": ""Normal, Hard, Horrific""}]},
  ""VfxModuleConfig"": {""$type"": ""VfxModuleConfig"", ""vfxDatabase"": {""assetBundle"": ""board"", ""assetName"": ""Vfxs""}, ""autoPool"": false},
  ""Vfxs"": {""$type"": ""VfxDatabase"", ""vfxdatas"": [
    {""id"": ""FX_Border"", ""prefab"": {""assetBundle"": ""board"", ""assetName"": ""FX""}, ""duration"": 0},
    {""id"": ""FX_Explore"", ""prefab"": {""assetBundle"": ""board"", ""assetName"": ""FX""}, ""duration"": 0}]},
  ""FX"": {""$type"": ""GameObject"", ""name"": ""FX""},
  ""BoardModuleConfig"": {""$type"": ""BoardModuleConfig"", ""tilesDatabase"": ""Tiles"", ""tileLength"": 4, ""squareLength"": 1,
    ""tileWeightRefreshRate"": 0, ""tileWeightOnDrawReduceWeight"": 0,
    ""safetyTileEntry"": [{""environment"": ""Dungeon"", ""safetyTile"": {""id"": ""Corridor""}}],
    ""tileSeparationVfx"": {""id"": ""FX_Border""}, ""tileExplorationVfx"": {""id"": ""FX_Explore""}},
  ""Tiles"": {""$type"": ""TileDatabase"", ""tiles"": [
    {""id"": {""id"": ""Start""}, ""data"": ""StartTile""}, {""id"": {""id"": ""Crypt""}, ""data"": ""CryptTile""},
    {""id"": {""id"": ""Corridor""}, ""data"": ""CorridorTile""}]},
  ""StartTile"": {""$type"": ""TileData"", ""tileEnvironment"": ""Dungeon"", ""type"": ""Special"", ""dimension"": {""xValue"": 4, ""yValue"": 4},
    ""encounters"": [], ""visual"": [], ""squares"": [
    {""entities"": []}, {""entities"": [{""id"": ""Goblin""}]}, {""entities"": []}, {""entities"": []},
    {""entities"": []}, {""entities"": [{""id"": ""Goblin""}]}, {""entities"": [{""id"": ""RandomTrap""}]}, {""entities"": [{""id"": ""RandomWarning""}]},
    {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []},
    {""entities"": [{""id"": ""HeroSpawner""}]}, {""entities"": [{""id"": ""HeroSpawner""}]}, {""entities"": [{""id"": ""HeroSpawner""}]}, {""entities"": []}]},
  ""CryptTile"": {""$type"": ""TileData"", ""tileEnvironment"": ""Dungeon"", ""type"": ""Classic"", ""difficulty"": ""Normal"", ""drawProbality"": 1,
    ""dimension"": {""xValue"": 4, ""yValue"": 4}, ""encounters"": [], ""visual"": [], ""squares"": [
    {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []},
    {""entities"": []}, {""entities"": [{""id"": ""Spawner""}]}, {""entities"": []}, {""entities"": []},
    {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []},
    {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}]},
  ""CorridorTile"": {""$type"": ""TileData"", ""tileEnvironment"": ""Dungeon"", ""type"": ""Special"", ""dimension"": {""xValue"": 4, ""yValue"": 4},
    ""encounters"": [], ""visual"": [], ""squares"": [
    {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []},
    {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []},
    {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []},
    {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}]},
  ""Adventure"": {""$type"": ""GameObject"", ""name"": ""Adventure"", ""components"": [
    {""$type"": ""AdventureSetup"", ""environment"": ""Dungeon"", ""startingTile"": {""id"": ""Start""}, ""rulesPerDifficulty"": [], ""requiredTiles"": [],
      ""encounterProbabilityTable"": {""$type"": ""EncounterProbabilityTable"", ""encountersTables"": [{""difficulty"": ""Normal, Hard, Horrific"", ""encountersProbability"": []}]}}]},
  ""EntityModuleConfig"": {""$type"": ""EntityModuleConfig"", ""monsterConfigs"": [],
    ""heroConfigs"": [{""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""ArtusCimber""}, ""hero"": ""ArtusCimber"", ""unlockedByDefault"": true, ""heroSpells"": ""NoSpells"", ""unlockedIcon"": {""id"": ""Hero""}, ""lockedIcon"": {""id"": ""Hero""}}, {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Asharra""}, ""hero"": ""Asharra"", ""heroSpells"": ""NoSpells""},
      {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Birdsong""}, ""hero"": ""Birdsong"", ""heroSpells"": ""NoSpells""}, {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Dragonbait""}, ""hero"": ""Dragonbait"", ""unlockedByDefault"": true, ""heroSpells"": ""NoSpells"", ""unlockedIcon"": {""id"": ""Hero""}, ""lockedIcon"": {""id"": ""Hero""}}], ""entityDatabase"": {""assetBundle"": ""board"", ""assetName"": ""Entities""}},
  ""Entities"": {""$type"": ""EntityDatabase"", ""database"": [
    {""id"": {""id"": ""Goblin""}, ""assetPath"": {""assetBundle"": ""board"", ""assetName"": ""Goblin""}},
    {""id"": {""id"": ""PitTrap""}, ""assetPath"": {""assetBundle"": ""board"", ""assetName"": ""PitTrap""}},
    {""id"": {""id"": ""Spawner""}, ""assetPath"": {""assetBundle"": ""board"", ""assetName"": ""Spawner""}},
    {""id"": {""id"": ""RandomTrap""}, ""assetPath"": {""assetBundle"": ""board"", ""assetName"": ""RandomTrap""}},
    {""id"": {""id"": ""RandomWarning""}, ""assetPath"": {""assetBundle"": ""board"", ""assetName"": ""RandomWarning""}},
    {""id"": {""id"": ""WarningTrap""}, ""assetPath"": {""assetBundle"": ""board"", ""assetName"": ""WarningTrap""}},
    {""id"": {""id"": ""Fake""}, ""assetPath"": {""assetBundle"": ""board"", ""assetName"": ""Fake""}},
    {""id"": {""id"": ""HeroSpawner""}, ""assetPath"": {""assetBundle"": ""board"", ""assetName"": ""HeroSpawner""}},
    {""id"": {""id"": ""ArtusCimber""}, ""assetPath"": {""assetBundle"": ""board"", ""assetName"": ""ArtusCimber""}},
    {""id"": {""id"": ""Dragonbait""}, ""assetPath"": {""assetBundle"": ""board"", ""assetName"": ""Dragonbait""}}]},
  ""Fake"": {""$type"": ""GameObject"", ""name"": ""Fake"", ""components"": [
    {""$type"": ""StatsSystem"", ""defaultStatsSets"": [""OneHitPoint""]},
    {""$type"": ""FakeEntity"", ""id"": {""id"": ""Fake""}, ""teamId"": {""id"": ""Neutral""}, ""type"": ""EncounterFakeEntity"", ""genericToolTipInfos"": {}}]},
  ""HeroSpawner"": {""$type"": ""GameObject"", ""name"": ""HeroSpawner"", ""components"": [
    {""$type"": ""BaseEntity"", ""id"": {""id"": ""HeroSpawner""}, ""teamId"": {""id"": ""Neutral""}, ""type"": ""HeroSpawner"", ""genericToolTipInfos"": {}}]},
  ""ArtusCimber"": {""$type"": ""GameObject"", ""name"": ""ArtusCimber"", ""components"": [
    {""$type"": ""StatsSystem"", ""defaultStatsSets"": [""HeroStats""]},
    {""$type"": ""BaseHero"", ""id"": {""id"": ""ArtusCimber""}, ""teamId"": {""id"": ""Heroes""}, ""type"": ""Hero"", ""occupySquare"": true, ""blockMovement"": ""Enemy"", ""genericToolTipInfos"": {}}]},
  ""Dragonbait"": {""$type"": ""GameObject"", ""name"": ""Dragonbait"", ""components"": [
    {""$type"": ""StatsSystem"", ""defaultStatsSets"": [""HeroStats""]},
    {""$type"": ""BaseHero"", ""id"": {""id"": ""Dragonbait""}, ""teamId"": {""id"": ""Heroes""}, ""type"": ""Hero"", ""occupySquare"": true, ""blockMovement"": ""Enemy"", ""genericToolTipInfos"": {}}]},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": {""$type"": ""ItemDatabase"", ""items"": []},
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [], ""heroPackSystemConfig"": {""packs"": []}},
  ""ArmoryModuleConfig"": {""$type"": ""ArmoryModuleConfig"", ""heroConfig"": [
    {""$type"": ""ArmoryHeroConfig"", ""hero"": ""ArtusCimber"", ""defaultEquipped"": [], ""equipment"": []},
    {""$type"": ""ArmoryHeroConfig"", ""hero"": ""Dragonbait"", ""defaultEquipped"": [], ""equipment"": []}], ""craftingConfig"": {""rarityCosts"": []}},
  ""Quest"": {""$type"": ""GameObject"", ""name"": ""Quest"", ""components"": [{""$type"": ""QuestData"", ""questId"": {""id"": ""Quest_Cellar""}, ""analyticId"": ""cellar"",
      ""objectives"": [{""$ref"": ""Goblin""}, {""$ref"": ""Any""}], ""narratives"": [{""$ref"": ""Goblin"", ""$component"": ""ObjectiveCompleteNarrative""}], ""victoryConditions"": [], ""defeatConditions"": [], ""rewards"": []}],
    ""children"": [
      {""name"": ""Goblin"", ""components"": [{""$type"": ""Objective"", ""id"": {""id"": ""KillAGoblin""}, ""objectivesPerDifficulty"": [{""$ref"": ""Goblin"", ""$component"": ""DefeatEnemyObjective""}]},
        {""$type"": ""DefeatEnemyObjective"", ""difficulty"": ""Normal, Hard, Horrific"", ""monsterType"": {""id"": ""Goblin""}, ""enemyId"": [], ""maxProgression"": 1,
          ""ruleToActivateAtCompletion"": [], ""eventToActivateAtCompletion"": []},
        {""$type"": ""ObjectiveCompleteNarrative"", ""narrativeTextLocId"": ""IntroductionScreen/Text_ID"", ""objective"": {""$ref"": ""Goblin""}}]},
      {""name"": ""Any"", ""components"": [{""$type"": ""Objective"", ""id"": {""id"": ""KillAnother""}, ""objectivesPerDifficulty"": [{""$ref"": ""Any"", ""$component"": ""DefeatEnemyObjective""}]},
        {""$type"": ""DefeatEnemyObjective"", ""difficulty"": ""Normal, Hard, Horrific"", ""anyMonsterType"": true, ""monsterType"": {""id"": """"}, ""enemyId"": [], ""maxProgression"": 1,
          ""ruleToActivateAtCompletion"": [], ""eventToActivateAtCompletion"": []}]}]},
  ""AchievementModuleConfig"": {""$type"": ""AchievementModuleConfig""},
  ""TutorialModuleConfig"": {""$type"": ""TutorialModuleConfig""},
  ""AmbienceModuleConfig"": {""$type"": ""AmbienceModuleConfig"", ""ambiences"": [{""$type"": ""AmbienceInfo"", ""id"": ""Default""}]},
  " + NoSpellsAsset + @"
  " + ProgressionAsset + @"
  ""GameSessionModuleConfig"": {""$type"": ""GameSessionModuleConfig"", ""adrenalineConfig"": ""Adrenaline"",
    ""monsterProbability"": {""$type"": ""EntityProbabilityTable"", ""entitiesProbability"": [{""entityId"": {""id"": ""Goblin""}, ""drawProbability"": 1}]}},
  ""EncounterModuleConfig"": {""$type"": ""EncounterModuleConfig"", ""encounterDatabase"": {""assetBundle"": ""board"", ""assetName"": ""Encounters""}, ""fakeEntity"": {""id"": ""Fake""}},
  ""Encounters"": {""$type"": ""EncounterDatabase"", ""encounters"": []},
  ""GamePhasesModuleConfig"": {""$type"": ""GamePhasesModuleConfig"", ""squareSelectorPrefab"": ""SquareSelector"", ""maxMoveActionSpentPerInstance"": 2,
    ""moveHighlight"": ""MoveHighlight"", ""moveHighlightColor"": [[0, 1, 0, 1], [1, 1, 0, 1]]},
  ""MoveHighlight"": {""$type"": ""GameObject"", ""name"": ""MoveHighlight"", ""components"": [{""$type"": ""MeshFilter""}, {""$type"": ""MeshRenderer""}, {""$type"": ""GridZoneHighlight"", ""meshFilter"": {""$ref"": """"}}]},
  ""SquareSelector"": {""$type"": ""GameObject"", ""name"": ""SquareSelector"", ""components"": [{""$type"": ""SquareRaySelector"", ""pointer"": {""$ref"": ""Pointer""}}],
    ""children"": [{""name"": ""Pointer""}]},
  ""HeroStats"": {""$type"": ""DefaultStatsSet"", ""stats"": [
    {""stat"": ""HitPoints"", ""value"": 10, ""min"": 0, ""max"": 10}, {""stat"": ""TrapDodgeBonus"", ""value"": 0, ""min"": 0, ""max"": 20},
    {""stat"": ""SurgeValue"", ""value"": 4, ""min"": 1, ""max"": 10}, {""stat"": ""Speed"", ""value"": 3, ""min"": 0, ""max"": 10}, {""stat"": ""SurgeMultiplier"", ""value"": 100, ""min"": 0, ""max"": 1000}]},
  ""OneHitPoint"": {""$type"": ""DefaultStatsSet"", ""stats"": [{""stat"": ""HitPoints"", ""value"": 1, ""min"": 0, ""max"": 1}]},
  ""Goblin"": {""$type"": ""GameObject"", ""name"": ""Goblin"", ""components"": [
    {""$type"": ""StatsSystem"", ""defaultStatsSets"": [""OneHitPoint""]},
    {""$type"": ""BaseMonster"", ""id"": {""id"": ""Goblin""}, ""teamId"": {""id"": ""Monsters""}, ""type"": ""Monster"", ""occupySquare"": true, ""blockMovement"": ""Enemy"",
      ""genericToolTipInfos"": {}, ""killReward"": {""exp"": 0, ""gold"": 0}}]},
  ""Spawner"": {""$type"": ""GameObject"", ""name"": ""Spawner"", ""components"": [
    {""$type"": ""BaseEntity"", ""id"": {""id"": ""Spawner""}, ""teamId"": {""id"": ""Neutral""}, ""type"": ""MonsterSpawner"", ""genericToolTipInfos"": {}}]},
  ""RandomTrap"": {""$type"": ""GameObject"", ""name"": ""RandomTrap"", ""components"": [
    {""$type"": ""RandomEntity"", ""id"": {""id"": ""RandomTrap""}, ""teamId"": {""id"": ""Neutral""}, ""type"": ""Marker"", ""genericToolTipInfos"": {},
      ""ids"": [{""id"": {""id"": ""PitTrap""}, ""weight"": 1}]}]},
  ""PitTrap"": {""$type"": ""GameObject"", ""name"": ""PitTrap"", ""components"": [
    {""$type"": ""StatsSystem"", ""defaultStatsSets"": [""OneHitPoint""]},
    {""$type"": ""TrapEntity"", ""id"": {""id"": ""PitTrap""}, ""teamId"": {""id"": ""Monsters""}, ""type"": ""Trap"", ""genericToolTipInfos"": {},
      ""visualAsset"": {""assetBundle"": ""board"", ""assetName"": ""PitVisual""}, ""dodgeDifficulty"": 12, ""disarmDifficulty"": 12, ""triggerSfxId"": {""id"": """"}, ""disarmSfxId"": {""id"": """"}, ""triggerVfxId"": {""id"": """"},
      ""baseEffects"": [], ""targetingConditions"": [], ""trapEffects"": []}]},
  ""RandomWarning"": {""$type"": ""GameObject"", ""name"": ""RandomWarning"", ""components"": [
    {""$type"": ""RandomEntity"", ""id"": {""id"": ""RandomWarning""}, ""teamId"": {""id"": ""Neutral""}, ""type"": ""Marker"", ""genericToolTipInfos"": {},
      ""ids"": [{""id"": {""id"": ""WarningTrap""}, ""weight"": 1}]}]},
  ""WarningTrap"": {""$type"": ""GameObject"", ""name"": ""WarningTrap"", ""components"": [
    {""$type"": ""StatsSystem"", ""defaultStatsSets"": [""OneHitPoint""]},
    {""$type"": ""WarningSpellTrapEntity"", ""id"": {""id"": ""WarningTrap""}, ""teamId"": {""id"": ""Monsters""}, ""type"": ""Trap"", ""genericToolTipInfos"": {},
      ""visualAsset"": {""assetBundle"": ""board"", ""assetName"": ""PitVisual""}, ""activeVisualAsset"": {""assetBundle"": ""board"", ""assetName"": ""ActiveVisual""},
      ""dodgeDifficulty"": 12, ""disarmDifficulty"": 12, ""triggerSfxId"": {""id"": """"}, ""disarmSfxId"": {""id"": """"}, ""triggerVfxId"": {""id"": """"},
      ""baseEffects"": [], ""targetingConditions"": [], ""trapEffects"": [], ""onActivationTargetingConditions"": [], ""onActivationTrapEffects"": [],
      ""onDeactivationTargetingConditions"": [], ""onDeactivationTrapEffects"": []}]},
  ""ActiveVisual"": {""$type"": ""GameObject"", ""name"": ""ActiveVisual""},
  ""PitVisual"": {""$type"": ""GameObject"", ""name"": ""PitVisual"", ""components"": [{""$type"": ""TrapVisualToggler"", ""pyramidRenderer"": {""$ref"": ""Pyramid""}}],
    ""children"": [{""name"": ""Pyramid"", ""components"": [{""$type"": ""MeshRenderer""}]}]}
}}";

        private readonly BoardModule board;
        private readonly GamePhasesModule phases;
        private readonly List<TileCreated> created = new List<TileCreated>();
        private readonly List<InitiativeThrow> initiative = new List<InitiativeThrow>();

        public BoardTests() : base("board")
        {
            SignIn();
            LinkShippedResources();
            WriteLocalCopy(Bundle);
            StartEngine();

            // In GameEngine's order, the modules a board game calls.
            SaveModule save = AddBoardGameModules(false);
            board = (BoardModule)GameEngine.Module<IBoardModule>();
            phases = (GamePhasesModule)GameEngine.Module<IGamePhasesModule>();
            Run(GameEngine.Module<IScreenModule>().LoadScreen(EScreen.SaveSpinner));
            SelectNewSlot(save);
            SelectParty("ArtusCimber", "Dragonbait");

            // As GameSessionModule.InitGame starts the quest's board.
            IAssetRequest<GameObject> adventure = GameEngine.AssetBundleModule.GetAsset<GameObject>(Asset("Adventure"));
            Run(adventure);
            Run(GameEngine.Module<IScreenModule>().LoadScreen(EScreen.Hud));
            board.OnTileCreation += tiles => created.Add(tiles);
            phases.OnInitiativeDraw += draw => initiative.AddRange(draw);
            // One draw of the dice for every test: the heroes' initiative rolls differ.
            UnityEngine.Random.InitState(7);
            Run(phases.InitGame(UnityEngine.Object.Instantiate(adventure.Asset).GetComponent<AdventureSetup>()));
        }

        /// <summary>
        /// The quest under way, as GameSessionModule.EnterQuest leaves it, with the narrative and
        /// objective listeners its HideLoadingScreen starts once the board is shown.
        /// </summary>
        private QuestData PlayQuest()
        {
            IAssetRequest<GameObject> quest = GameEngine.AssetBundleModule.GetAsset<GameObject>(Asset("Quest"));
            Run(quest);
            var data = UnityEngine.Object.Instantiate(quest.Asset).GetComponent<QuestData>();
            IGameSessionModule session = GameEngine.Module<IGameSessionModule>();
            typeof(GameSessionModule).GetField("currentQuestData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(session, data);
            typeof(GameSessionModule).GetMethod("AddNarrativeListeners", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(session, null);
            typeof(GameSessionModule).GetMethod("ListenForObjective", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(session, null);
            return data;
        }

        /// <summary>
        /// The board shown, as GameSessionModule's InitGame and HideLoadingScreen leave the game
        /// before its first hero phase: the quest's adrenaline gauge, then the HUD.
        /// </summary>
        private void ShowBoard()
        {
            StartAdrenaline();
            // The board scene's event system.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            GameEngine.Module<IScreenModule>().ShowScreen(EScreen.Hud);
        }

        [Fact]
        public void AClickOnAReachableSquareWalksTheHeroAroundTheEnemies_SpendingItsMoveToken()
        {
            ShowBoard();
            Run(phases.SetPhase(EPhase.Hero_Phase));
            Assert.True(EngineLoop.RunUntil(() => phases.CanEndTurn, 100));
            BaseHero hero = phases.CurrentHero;
            var steps = new List<SquareId> { board.GetSquareIdFromEntity(hero) };
            hero.OnMoveStep += (from, to) => steps.Add(to);
            var spent = new List<ActionTokenType>();
            ((HeroPhase)phases.CurrentPhase).OnActionTokenUsedEvent += (token, type) => spent.Add(token.Type);

            DeviceEvents.Handle("click Board/Tile_0x0/Square_0x0");
            Assert.True(EngineLoop.RunUntil(() => spent.Count == 1 && phases.CanEndTurn, 200));

            Assert.Equal(new SquareId(0, 0), board.GetSquareIdFromEntity(hero));
            Assert.Equal(new[] { ActionTokenType.Move }, spent);
            Assert.Equal(4, steps.Count);
            Assert.DoesNotContain(steps, q => q.x == 1 && q.y <= 1);
        }

        [Fact]
        public void EnteringAnArmedTrapRollsToDodge_AFailedRollTriggersAndDisarmsIt()
        {
            // The tile's random entity gave its square to the trap it drew.
            var trap = (TrapEntity)board.GetEntityOnSquare(new SquareId(2, 1)).Single();
            var dodged = new List<IEntity>();
            var triggered = new List<IEntity>();
            Action<IEntity> onDodge = e => dodged.Add(e);
            Action<IEntity, TrapEntity, int, DiceRoller.DiceRollResult> onTrigger = (e, t, effects, roll) => triggered.Add(e);
            TrapEntity.OnTrapDodge += onDodge;
            TrapEntity.OnTrapTrigger += onTrigger;
            try
            {
                BaseHero hero = phases.Heroes[0];
                SquareId start = board.GetSquareIdFromEntity(hero);
                // Each step of a move, as HeroPhase.MoveOnPath makes it. This seed rolls 16, then
                // 9, against the trap's 12.
                UnityEngine.Random.InitState(2);
                Run(board.MoveEntityToSquare(start, new SquareId(2, 1), hero)());
                Assert.Equal(new IEntity[] { hero }, dodged);
                Assert.True(trap.Armed);
                Assert.Null(board.MoveEntityToSquare(new SquareId(2, 1), start, hero));
                Run(board.MoveEntityToSquare(start, new SquareId(2, 1), hero)());

                Assert.Equal(new IEntity[] { hero }, triggered);
                Assert.False(trap.Armed);
                Assert.Same(hero, trap.Trigerrer);
            }
            finally
            {
                TrapEntity.OnTrapDodge -= onDodge;
                TrapEntity.OnTrapTrigger -= onTrigger;
            }
        }

        [Fact]
        public void AClickOnTheTrapBesideTheHeroDisarmsIt_WithItsLastTokenTheTurnEndsByItself()
        {
            ShowBoard();
            Run(phases.SetPhase(EPhase.Hero_Phase));
            Assert.True(EngineLoop.RunUntil(() => phases.CanEndTurn, 100));
            BaseHero hero = phases.CurrentHero;
            var trap = (TrapEntity)board.GetEntityOnSquare(new SquareId(2, 1)).Single();
            var spent = new List<ActionTokenType>();
            ((HeroPhase)phases.CurrentPhase).OnActionTokenUsedEvent += (token, type) => spent.Add(token.Type);
            var started = new List<IPhase>();
            phases.OnPhaseStart += phase => started.Add(phase);
            DeviceEvents.Handle("click Board/Tile_0x0/Square_2x2");
            Assert.True(EngineLoop.RunUntil(() => spent.Count == 1 && phases.CanEndTurn, 200));
            var disarmed = new List<IEntity>();
            Action<IEntity, DiceRoller.DiceRollResult> onDisarm = (e, roll) => disarmed.Add(e);
            TrapEntity.OnTrapDisarm += onDisarm;
            try
            {
                // This seed rolls 16 against the trap's 12.
                UnityEngine.Random.InitState(2);
                DeviceEvents.Handle("click Board/Tile_0x0/Square_2x1");
                Assert.True(EngineLoop.RunUntil(() => started.Count == 1, 200));
            }
            finally
            {
                TrapEntity.OnTrapDisarm -= onDisarm;
            }

            Assert.Equal(new IEntity[] { hero }, disarmed);
            Assert.False(trap.Armed);
            Assert.Equal(new SquareId(2, 2), board.GetSquareIdFromEntity(hero));
            Assert.Equal(new[] { ActionTokenType.Move, ActionTokenType.MoveOrAction }, spent);
            Assert.IsType<ExplorationPhase>(started[0]);
        }

        [Fact]
        public void AWarningTrapSetOff_MakesTheNextRevealedTileHard()
        {
            var warning = (WarningSpellTrapEntity)board.GetEntityOnSquare(new SquareId(3, 1)).Single();
            BaseHero hero = phases.Heroes[0];
            SquareId start = board.GetSquareIdFromEntity(hero);
            // This seed rolls 5 against the trap's 12.
            UnityEngine.Random.InitState(1);
            Run(board.MoveEntityToSquare(start, new SquareId(3, 1), hero)());
            Assert.Same(hero, warning.Trigerrer);

            // As ExplorationPhase draws a tile beside the hero.
            board.DrawTile(new SquareId(3, 1), EDirection.Right);

            Assert.Equal("Crypt", created[1].Id.ToString());
            Assert.Equal(ETileDifficulty.Hard, created[1].Difficulty);
        }

        [Fact]
        public void KillXpFillsTheGauge_TheRushButtonSpendsALevelOnTheHerosStatusAndReservesItsTurns()
        {
            ShowBoard();
            Run(phases.SetPhase(EPhase.Hero_Phase));
            Assert.True(EngineLoop.RunUntil(() => phases.CanEndTurn, 100));
            BaseHero hero = phases.CurrentHero;
            IGameSessionModule session = GameEngine.Module<IGameSessionModule>();
            var rush = new StatusDataId(hero.Id + "Rush");

            // As OnEnemyDeath grants a kill's experience.
            session.AddAdrenaline(25);
            Assert.Equal(0, session.GetAdrenalineInfo().adrenalineLevel);
            Assert.Equal(2, session.GetAdrenalineInfo().gaugeCount);

            DeviceEvents.Handle("click Hud(Clone)/Adrenaline/Activate");
            Assert.True(EngineLoop.RunUntil(() => hero.HasStatus(rush), 100));
            Assert.Equal(15, session.GetAdrenalineInfo().adrenaline);
            Assert.Equal(10, session.GetReservedAdrenaline());

            // The gauge of 30 keeps room for the rush under way; a second rush waits for its end.
            session.AddAdrenaline(100);
            Assert.Equal(20, session.GetAdrenalineInfo().adrenaline);
            DeviceEvents.Handle("click Hud(Clone)/Adrenaline/Activate");
            EngineLoop.RunFrames(10);
            Assert.Equal(20, session.GetAdrenalineInfo().adrenaline);
        }

        [Fact]
        public void AHeroDeadOnItsTurnSpendsAHealingSurge_WithNoneLeftTheQuestIsLost()
        {
            PlayQuest();
            ShowBoard();
            BaseHero hero = phases.Heroes[0];
            hero.Die(phases.Heroes[1]);
            Assert.True(GameObject.Find("Hud(Clone)/SurgeHint/ToolTip").activeSelf);

            Run(phases.SetPhase(EPhase.Hero_Phase));
            Assert.True(EngineLoop.RunUntil(() => phases.CanEndTurn, 200));
            Assert.False(hero.IsDead());
            Assert.Equal(1, phases.HealingSurgeNb);
            Assert.Equal("x1", GameObject.Find("Hud(Clone)/Surges").GetComponent<TMPro.TextMeshProUGUI>().text);

            phases.AddHealingSurgeQuantity(-5);
            Assert.Equal(0, phases.HealingSurgeNb);
            phases.Heroes[1].Die(hero);
            // The next hero's turn, once the villains have played.
            Run(phases.SetPhase(EPhase.Hero_Phase));
            Assert.True(EngineLoop.RunUntil(() => phases.CurrentPhase is GameOverPhase, 300));
            Assert.False(phases.Win);
        }

        [Fact]
        public void EachKillCountsForTheCurrentObjectiveOnly_ItsNarrativeTellsOfIt_TheLastOneDoneWinsTheQuest()
        {
            QuestData quest = PlayQuest();
            var done = new List<Objective>();
            GameEngine.Module<IGameSessionModule>().OnObjectiveComplete += objective => done.Add(objective);
            List<IEntity> goblins = created[0].GetEntitiesByType(EEntityType.Monster);
            phases.AddMonsterToHero(phases.Heroes[0], goblins);

            goblins[0].Die(phases.Heroes[0]);
            Assert.Equal(new[] { quest.Objectives[0] }, done);
            Assert.False(phases.Win);
            Assert.False(phases.GameOver);
            // The first objective's narrative pauses the game until a key closes it.
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Narrative(Clone)") != null, 30));
            Assert.Equal(I2.Loc.LocalizationManager.GetTermTranslation("IntroductionScreen/Text_ID"), GameObject.Find("Narrative(Clone)/Centered").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(phases.IsPaused);
            EngineLoop.RunFrames(15);
            DeviceEvents.Handle("key Space");
            Assert.True(EngineLoop.RunUntil(() => !phases.IsPaused, 30));

            goblins[1].Die(phases.Heroes[0]);
            Assert.Equal(quest.Objectives, done);
            Assert.True(phases.Win);
            Assert.True(phases.GameOver);
        }

    }
}
