using System;
using System.IO;
using System.Text;
using Core.Enum;
using Core.Interface;
using I2.Loc;
using Modules.Armory;
using Modules.Board;
using Modules.Database;
using Modules.Entity;
using Modules.GamePhases;
using Modules.GameSession;
using Modules.Icons;
using Modules.Inventory;
using Modules.Progression;
using Modules.Reward;
using Modules.Save;
using Modules.Sound;
using Modules.Screen;
using Modules.Tutorial;
using TMPro;
using UnityEngine;

namespace Tests.Map
{
    using Xunit;

    /// <summary>
    /// The modules the map and the character selection read, built and initialized in GameEngine's
    /// order from one test bundle, with a new game in slot 0 as the new-game panel leaves it. The
    /// bundle holds the map, character selection and the popups, each with just what its script
    /// binds, and the quests, heroes and spells they show.
    /// </summary>
    internal sealed class MapGame : TestGame
    {
        /// <summary>Quest ids of the map's twelve nodes, each unlocked by the one before.</summary>
        public static readonly string[] Quests = { "Tutorial", "Q1", "Q2", "Q3", "Q4", "Q5", "Q6", "Q7", "Q8", "Q9", "Q10", "Q11" };

        private const string Configs = @"
  ""SaveModuleConfig"": {""$type"": ""SaveModuleConfig""},
  ""EntityModuleConfig"": {""$type"": ""EntityModuleConfig"", ""monsterConfigs"": [], ""entityDatabase"": {""assetBundle"": ""map"", ""assetName"": ""Entities""}, ""heroConfigs"": [
    {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Artus""}, ""hero"": ""ArtusCimber"", ""unlockedByDefault"": true, ""heroSpells"": ""ArtusSpells"", ""heroName"": ""Artus"", ""unlockedIcon"": {""id"": ""Hero""}, ""lockedIcon"": {""id"": ""Hero""}, ""queueIconActive"": {""id"": ""Hero""}},
    {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Asharra""}, ""hero"": ""Asharra"", ""unlockedByDefault"": true, ""heroSpells"": ""TwoSlots"", ""heroName"": ""Asharra"", ""unlockedIcon"": {""id"": ""Hero""}, ""lockedIcon"": {""id"": ""Hero""}, ""queueIconActive"": {""id"": ""Hero""}},
    {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Birdsong""}, ""hero"": ""Birdsong"", ""unlockedByDefault"": true, ""heroSpells"": ""TwoSlots"", ""heroName"": ""Birdsong"", ""unlockedIcon"": {""id"": ""Hero""}, ""lockedIcon"": {""id"": ""Hero""}, ""queueIconActive"": {""id"": ""Hero""}},
    {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Dragonbait""}, ""hero"": ""Dragonbait"", ""unlockedByDefault"": true, ""heroSpells"": ""TwoSlots"", ""heroName"": ""Dragonbait"", ""unlockedIcon"": {""id"": ""Hero""}, ""lockedIcon"": {""id"": ""Hero""}, ""queueIconActive"": {""id"": ""Hero""}}]},
  ""ProgressionModuleConfig"": {""$type"": ""ProgressionModuleConfig"", ""difficulties"": [], ""leaderboards"": [],
    ""playerConfig"": {""$type"": ""PlayerProgressionConfig"", ""baseXpPerLevel"": 100, ""xpPerLevelMultiplier"": 1, ""levelSoftCap"": 20, ""slotUnlockLevel"": [1, 1, 3], ""chestUnlockLevel"": []},
    ""questGraphConfig"": {""$type"": ""QuestGraphConfig"", ""tutorialQuestId"": {""id"": ""Tutorial""}, ""questGraph"": [$GRAPH]}},
  ""DatabasesHolderConfig"": {""$type"": ""DatabasesHolderConfig"", ""attackSpellDatabase"": {""assetBundle"": ""map"", ""assetName"": ""AttackSpells""}, ""statusDatabase"": {""assetBundle"": ""map"", ""assetName"": ""Statuses""}, ""questDatabase"": {""assetBundle"": ""map"", ""assetName"": ""QuestDb""}, ""spellCardDatabase"": {""assetBundle"": ""map"", ""assetName"": ""SpellCards""}},
  ""Statuses"": {""$type"": ""StatusDatabase"", ""database"": []},
  ""SpellCards"": {""$type"": ""SpellCardDatabase"", ""database"": []},
  ""QuestDb"": {""$type"": ""QuestDatabase"", ""database"": [
    {""id"": {""id"": ""Tutorial""}, ""assetPath"": {""assetBundle"": ""map"", ""assetName"": ""TutorialQuest""}},
    {""id"": {""id"": ""Q1""}, ""assetPath"": {""assetBundle"": ""map"", ""assetName"": ""Quest1""}},
    {""id"": {""id"": ""EndlessDungeon""}, ""assetPath"": {""assetBundle"": ""map"", ""assetName"": ""EndlessQuest""}}]},
  ""IconModuleConfig"": {""$type"": ""IconModuleConfig"", ""iconDatabase"": {""assetBundle"": ""map"", ""assetName"": ""Icons""}},
  ""Icons"": {""$type"": ""IconDatabase"", ""icons"": [{""id"": ""Hero"", ""iconPath"": {""assetBundle"": ""map"", ""assetName"": ""HeroSprite""}}]},
  ""HeroSprite"": {""$type"": ""Sprite""},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": {""$type"": ""ItemDatabase"", ""items"": []}, ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [], ""heroPackSystemConfig"": {""packs"": []}},
  ""SoundModuleConfig"": {""$type"": ""SoundModuleConfig"", ""sounds"": [{""id"": ""MUSIC_Menu_Loop"", ""type"": ""Music"", ""clip"": {""assetBundle"": ""map"", ""assetName"": ""MenuLoop""}}]},
  ""MenuLoop"": {""$type"": ""AudioClip"", ""length"": 60.0},
  ""RewardModuleConfig"": {""$type"": ""RewardModuleConfig"", ""chestVisualConfig"": {""$type"": ""ChestVisualConfig"", ""chestConfig"": [{""rarity"": ""Common"", ""highResSprite"": ""HeroSprite""}]}},
  ""GamePhasesModuleConfig"": {""$type"": ""GamePhasesModuleConfig""},
  ""ArmoryModuleConfig"": {""$type"": ""ArmoryModuleConfig"", ""heroConfig"": []},
  ""GameSessionModuleConfig"": {""$type"": ""GameSessionModuleConfig"", ""endlessQuest"": {""id"": ""EndlessDungeon""}},
  ""TutorialModuleConfig"": {""$type"": ""TutorialModuleConfig"", ""tutorialQuestId"": {""id"": ""Tutorial""}, ""tutorialQuestSteps"": [], ""tutorialStepOccurences"": [
    {""tutorialStep"": ""SkipProposed"", ""occurenceNeeded"": 1}, {""tutorialStep"": ""TutorialQuestComplete"", ""occurenceNeeded"": 1},
    {""tutorialStep"": ""MapRevealed"", ""occurenceNeeded"": 1}, {""tutorialStep"": ""ArmoryHint"", ""occurenceNeeded"": 2}, {""tutorialStep"": ""XpBarHint"", ""occurenceNeeded"": 2}]},
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""baseState"": ""No_Screen"", ""permanentScreens"": [""SaveSpinner""],
    ""fontSwitchingConfig"": {""$type"": ""FontSwitchingConfig"", ""fontConfigs"": []},
    ""toolTipConfig"": {""$type"": ""ToolTipConfig"", ""toolTips"": [{""type"": ""GenericToolTip"", ""prefab"": ""ToolTip""}]},
    ""screens"": [
      {""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""map"", ""assetName"": ""SaveSpinner""}},
      {""screen"": ""Map"", ""prefab"": {""assetBundle"": ""map"", ""assetName"": ""Map""}},
      {""screen"": ""TwoButtonPopup"", ""prefab"": {""assetBundle"": ""map"", ""assetName"": ""TwoButtonPopup""}},
      {""screen"": ""CharacterSelection"", ""prefab"": {""assetBundle"": ""map"", ""assetName"": ""CharacterSelection""}},
      {""screen"": ""GameLoading"", ""prefab"": {""assetBundle"": ""map"", ""assetName"": ""GameLoading""}}],
    ""states"": [{""state"": ""Map"", ""screens"": [""Map""]}, {""state"": ""CharacterSelection"", ""screens"": [""CharacterSelection""]}, {""state"": ""GameLoading"", ""screens"": [""GameLoading""]}]},
  ""GameLoading"": {""$type"": ""GameObject"", ""name"": ""GameLoading"", ""components"": [{""$type"": ""GameLoadingScreen""}]},
  ""ScreenAnimator"": {""$type"": ""RuntimeAnimatorController"", ""defaultState"": ""Hidden"", ""states"": [{""name"": ""Hidden"", ""length"": 1, ""loop"": true},
    {""name"": ""Intro"", ""length"": 0.3, ""next"": ""Idle"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""IntroDone""}]},
    {""name"": ""Idle"", ""length"": 1, ""loop"": true},
    {""name"": ""Outro"", ""length"": 0.3, ""next"": ""Hidden"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""OutroDone""}]}],
    ""transitions"": [{""trigger"": ""Intro"", ""to"": ""Intro""}, {""trigger"": ""Outro"", ""to"": ""Outro""}]},
  ""ToolTip"": {""$type"": ""GameObject"", ""name"": ""ToolTip"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Canvas""}, {""$type"": ""ToolTipView"", ""title"": {""$ref"": ""Title""}, ""description"": {""$ref"": ""Title""}}],
    ""children"": [{""name"": ""Title"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}]},
  ""SaveSpinner"": {""$type"": ""GameObject"", ""name"": ""SaveSpinner"", ""components"": [{""$type"": ""SaveSpinner"", ""spinner"": {""$ref"": ""Spinner""}}],
    ""children"": [{""name"": ""Spinner"", ""active"": false}]},
  ""TwoButtonPopup"": {""$type"": ""GameObject"", ""name"": ""TwoButtonPopup"",
    ""components"": [{""$type"": ""Canvas""}, {""$type"": ""TwoButtonsPopup"", ""description"": {""$ref"": ""Description""}, ""firstChoice"": {""$ref"": ""First/Label""}, ""secondChoice"": {""$ref"": ""Second/Label""}}],
    ""children"": [{""name"": ""Description"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
      {""name"": ""First"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""TwoButtonsPopup""}, ""m_MethodName"": ""OnChoiceClick"", ""m_Mode"": ""Int"", ""m_IntArgument"": 0}]}}],
        ""children"": [{""name"": ""Label"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}]},
      {""name"": ""Second"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""TwoButtonsPopup""}, ""m_MethodName"": ""OnChoiceClick"", ""m_Mode"": ""Int"", ""m_IntArgument"": 1}]}}],
        ""children"": [{""name"": ""Label"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}]}]},
  ""Line"": {""$type"": ""GameObject"", ""name"": ""Line"", ""components"": [{""$type"": ""LineRenderer"", ""widthMultiplier"": 100, ""material"": {""$type"": ""Material""}}, {""$type"": ""MapPathLine"", ""animWaitDuration"": 0.1}]},
  ""LineLocked"": {""$type"": ""GameObject"", ""name"": ""LineLocked"", ""components"": [{""$type"": ""LineRenderer"", ""material"": {""$type"": ""Material""}}, {""$type"": ""MapPathLine""}]},
  ""TutorialQuest"": $QUEST(Tutorial),
  ""Quest1"": $QUEST(Q1),
  ""EndlessQuest"": $QUEST(EndlessDungeon),";

        /// <summary>
        /// The map as character selection is reached from it: twelve nodes in a scrolled container,
        /// the quest panel with its three difficulty buttons, the Endless button, an empty hero panel
        /// and level popup, and the two map hints.
        /// </summary>
        private const string MapPrefab = @"
  ""NodeAnimator"": {""$type"": ""RuntimeAnimatorController"", ""defaultState"": ""Shown"", ""states"": [{""name"": ""Shown"", ""length"": 1, ""loop"": true}, {""name"": ""Reveal"", ""length"": 1, ""next"": ""Shown""}],
    ""transitions"": [{""trigger"": ""reveal"", ""to"": ""Reveal""}]},
  ""Map"": {""$type"": ""GameObject"", ""name"": ""Map"",
    ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Canvas""}, {""$type"": ""Animator"", ""runtimeAnimatorController"": ""ScreenAnimator""}, {""$type"": ""TriggerAnimationEvent""},
      {""$type"": ""MapScreen"", ""animator"": {""$ref"": """"}, ""animationTrigger"": {""$ref"": """"},
        ""scrollRect"": {""$ref"": ""Scroll""}, ""scrollContentPanel"": {""$ref"": ""Scroll/Content""}, ""gameNodeContainer"": {""$ref"": ""Scroll/Content/Nodes""},
        ""nodeAnimator"": {""$ref"": ""Scroll/Content/Nodes""}, ""questInfoDisplayer"": {""$ref"": ""QuestInfo""}, ""heroPanel"": {""$ref"": ""HeroPanel""},
        ""heroIds"": [], ""heroIcons"": [], ""armoryHints"": [], ""questNodes"": [$NODEREFS],
        ""lineCompletePrefab"": ""Line"", ""lineNotCompletePrefab"": ""LineLocked"", ""questNodeDifficultyInfos"": [], ""sideQuestNodeDifficultyInfos"": [],
        ""progressionPopup"": {""$ref"": ""LevelPopup""}, ""armoryTutoDisplayer"": {""$ref"": ""ArmoryHint""}, ""xpBarTutoDisplayer"": {""$ref"": ""XpHint""}}],
    ""children"": [
      {""name"": ""Scroll"", ""components"": [{""$type"": ""RectTransform"", ""sizeDelta"": [800, 600]}], ""children"": [
        {""name"": ""Content"", ""components"": [{""$type"": ""RectTransform"", ""sizeDelta"": [3000, 600]}], ""children"": [
          {""name"": ""Nodes"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Animator"", ""runtimeAnimatorController"": ""NodeAnimator""}], ""children"": [$NODES]}]}]},
      {""name"": ""Endless"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""MapScreen""}, ""m_MethodName"": ""OnEndlessSelected""}]}}]},
      {""name"": ""QuestInfo"", ""active"": false, ""components"": [{""$type"": ""Animator""},
        {""$type"": ""QuestInfoDisplayer"", ""difficultyButtons"": [{""$ref"": ""QuestInfo/Normal""}, {""$ref"": ""QuestInfo/Hard""}, {""$ref"": ""QuestInfo/Horrific""}],
          ""title"": {""$ref"": ""QuestInfo/Title""}, ""lore"": {""$ref"": ""QuestInfo/Lore""}, ""objectiveDescription"": {""$ref"": ""QuestInfo/Objective""},
          ""heroRecommandation"": {""$ref"": ""QuestInfo/Recommendation""}, ""chestCountText"": {""$ref"": ""QuestInfo/Chests""}, ""xpText"": {""$ref"": ""QuestInfo/Xp""}, ""goldText"": {""$ref"": ""QuestInfo/Gold""}}],
        ""children"": [$DIFFICULTIES
          {""name"": ""Title"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}, {""name"": ""Lore"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
          {""name"": ""Objective"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}, {""name"": ""Recommendation"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
          {""name"": ""Chests"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}, {""name"": ""Xp"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}, {""name"": ""Gold"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
          {""name"": ""Start"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""QuestInfo"", ""$component"": ""QuestInfoDisplayer""}, ""m_MethodName"": ""OnStartQuestClick""}]}}]}]},
      {""name"": ""HeroPanel"", ""active"": false, ""components"": [{""$type"": ""MapHeroPanel"", ""heroDisplayer"": {""$ref"": ""HeroPanel/Preview""}, ""heroInfos"": {""$ref"": ""HeroPanel/Infos""}}],
        ""children"": [{""name"": ""Preview"", ""components"": [{""$type"": ""RawImage""}, {""$type"": ""HeroDisplayer"", ""renderImage"": {""$ref"": ""HeroPanel/Preview""}}]},
          {""name"": ""Infos"", ""components"": [{""$type"": ""MapHeroInfoPanel"", ""heroStats"": []}]}]},
      {""name"": ""LevelPopup"", ""components"": [{""$type"": ""LevelProgressionPopup""}]},
      $HINTS]},";

        /// <summary>
        /// Character selection: a selector per hero, the team's three portraits (the third locked
        /// below level 3), the power selector with two slots and its spell list, start and back.
        /// </summary>
        private const string CharacterSelectionPrefab = @"
  ""CharacterSelection"": {""$type"": ""GameObject"", ""name"": ""CharacterSelection"",
    ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Canvas""}, {""$type"": ""Animator"", ""runtimeAnimatorController"": ""ScreenAnimator""}, {""$type"": ""TriggerAnimationEvent""},
      {""$type"": ""CharacterSelectionScreen"", ""animator"": {""$ref"": """"}, ""animationTrigger"": {""$ref"": """"}, ""heroDisplayer"": {""$ref"": ""Preview""}, ""heroPowerSelector"": {""$ref"": ""Powers""},
        ""startButton"": {""$ref"": ""Start""}, ""questName"": {""$ref"": ""QuestName""}, ""teamDisplayer"": {""$ref"": ""Team""}, ""statsDisplayer"": [{""$ref"": ""HitPoints""}],
        ""heroIds"": [""ArtusCimber"", ""Asharra"", ""Birdsong"", ""Dragonbait""], ""heroSelectors"": [{""$ref"": ""Hero0""}, {""$ref"": ""Hero1""}, {""$ref"": ""Hero2""}, {""$ref"": ""Hero3""}]}],
    ""children"": [
      {""name"": ""Preview"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""RawImage""}, {""$type"": ""HeroDisplayer"", ""renderImage"": {""$ref"": ""Preview""}, ""displayPrefab"": ""HeroRenderer"", ""rotationSpeed"": 1}]},
      {""name"": ""Powers"", ""components"": [{""$type"": ""HeroPowerSelector"", ""slots"": [{""$ref"": ""Powers/Slot0""}, {""$ref"": ""Powers/Slot1""}],
        ""slotIcons"": [{""$ref"": ""Powers/Slot0""}, {""$ref"": ""Powers/Slot1""}], ""toolTipDisplayers"": [{""$ref"": ""Powers/Slot0""}, {""$ref"": ""Powers/Slot1""}],
        ""itemPrefab"": ""SpellItem"", ""contentParent"": {""$ref"": ""Powers/List""}, ""sizeFitter"": {""$ref"": ""Powers/List""},
        ""sectionCorrespondingPower"": [], ""sectionLayout"": [], ""sectionTitles"": []}],
        ""children"": [$SLOTS, {""name"": ""List"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""ContentSizeFitter""}]}]},
      {""name"": ""QuestName"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
      {""name"": ""HitPoints"", ""components"": [{""$type"": ""TextMeshProUGUI""}, {""$type"": ""HeroStatDisplayer"", ""stat"": ""HitPoints"", ""valueText"": {""$ref"": ""HitPoints""}}]},
      {""name"": ""Start"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""CharacterSelectionScreen""}, ""m_MethodName"": ""OnStartClick""}]}}]},
      {""name"": ""Back"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""CharacterSelectionScreen""}, ""m_MethodName"": ""OnBackClick""}]}}]},
      {""name"": ""Team"", ""components"": [{""$type"": ""TeamDisplayer"", ""heroPortraits"": [{""$ref"": ""Team/P0""}, {""$ref"": ""Team/P1""}, {""$ref"": ""Team/P2""}],
        ""slotUnlockedToolTip"": [{""$ref"": ""Team/Tip""}]}],
        ""children"": [$PORTRAITS, {""name"": ""Tip"", ""components"": [{""$type"": ""TutorialToolTipDisplayer"", ""tutorialStep"": ""ShowTeamSlot"", ""toolTip"": {""$ref"": ""Team/Tip/Text""},
          ""title"": {""$ref"": ""Team/Tip/Text""}, ""text"": {""$ref"": ""Team/Tip/Text""},
          ""titleLocId"": ""IntroductionScreen/Continue_ID"", ""textLocId"": ""IntroductionScreen/Continue_ID""}], ""children"": [{""name"": ""Text"", ""active"": false, ""components"": [{""$type"": ""TextMeshProUGUI""}]}]}]},
      $SELECTORS]},
  ""SpellItem"": {""$type"": ""GameObject"", ""name"": ""SpellItem"",
    ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""AttackSpellItem"", ""BoundButton"": {""$ref"": ""Bound""}, ""SelectedButton"": {""$ref"": ""Selected""}, ""SelectButton"": {""$ref"": ""Select""},
      ""spellIcon"": {""$ref"": ""Icon""}, ""spellName"": {""$ref"": ""Name""}, ""spellDescription"": {""$ref"": ""Info""}, ""spellTarget"": {""$ref"": ""Info""}, ""spellSpecialEffects"": {""$ref"": ""Info""},
      ""spellAttackBonus"": {""$ref"": ""Info""}, ""spellDamage"": {""$ref"": ""Info""}, ""spellDamageMiss"": {""$ref"": ""Info""}, ""damageIcon"": {""$ref"": ""Info""}, ""attackIcon"": {""$ref"": ""Info""},
      ""costPanel"": {""$ref"": ""Cost""}, ""freeCostPanel"": {""$ref"": ""Free""}, ""actionTokenVisuals"": [], ""container"": {""$ref"": ""Cost""}}],
    ""children"": [{""name"": ""Bound"", ""components"": [{""$type"": ""Button""}]}, {""name"": ""Selected"", ""components"": [{""$type"": ""Button""}]},
      {""name"": ""Select"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""AttackSpellItem""}, ""m_MethodName"": ""OnSelectClick""}]}}]},
      {""name"": ""Icon"", ""components"": [{""$type"": ""Image""}, {""$type"": ""IconItem""}]}, {""name"": ""Name"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
      {""name"": ""Info"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}, {""name"": ""Cost"", ""components"": [{""$type"": ""RectTransform""}]}, {""name"": ""Free""}]},
  ""HeroRenderer"": {""$type"": ""GameObject"", ""name"": ""HeroRenderer"", ""components"": [{""$type"": ""HeroCameraRenderer"", ""heroAnchorFull"": {""$ref"": ""Anchor""}, ""camera"": {""$ref"": ""Camera""},
      ""heroAnchorTorso"": [], ""heroAnchorArmory"": []}],
    ""children"": [{""name"": ""Anchor""}, {""name"": ""Camera"", ""components"": [{""$type"": ""Camera""}]}]},
  ""HeroVisual"": {""$type"": ""GameObject"", ""name"": ""HeroVisual""},
  ""HeroStats"": {""$type"": ""DefaultStatsSet"", ""stats"": [{""stat"": ""HitPoints"", ""value"": 10, ""min"": 0, ""max"": 10}]},
  ""TwoSlots"": {""$type"": ""HeroAttackSpellDatabase"", ""spells"": [],
    ""spellSlots"": [{""powerType"": ""AtWill"", ""powerSubType"": ""None""}, {""powerType"": ""Daily"", ""powerSubType"": ""None""}]},
  ""ArtusSpells"": {""$type"": ""HeroAttackSpellDatabase"", ""spells"": [{""spell"": {""id"": ""Strike""}}, {""spell"": {""id"": ""Cleave""}}, {""spell"": {""id"": ""Smite""}}],
    ""spellSlots"": [{""powerType"": ""AtWill"", ""powerSubType"": ""None"", ""defaultSpell"": {""id"": ""Strike""}}, {""powerType"": ""Daily"", ""powerSubType"": ""None"", ""defaultSpell"": {""id"": ""Smite""}}]},
  ""AttackSpells"": {""$type"": ""AttackSpellDatabase"", ""database"": [$SPELLDB]},$SPELLPREFABS";

        private static readonly StringWriter log = new StringWriter();
        private readonly TextWriter console = Console.Out;

        public MapGame() : base("map")
        {
            log.GetStringBuilder().Clear();
            Console.SetOut(log);
            // A session's counts of the rating popup start at zero.
            RateGameManager.ResetConsecutiveQuestCount();
            RateGameManager.ResetCraftingCount();
            // With Steam the save folder is found beside the data folder, which sees the shipped Resources.
            SignIn();
            LinkShippedResources();
            WriteLocalCopy(Bundle());
            StartEngine();

            var save = new SaveModule(Asset("SaveModuleConfig"));
            Add<ISaveModule>(save);
            Add<IEntityModule>(new EntityModule(Asset("EntityModuleConfig")));
            Add<IProgressionModule>(new ProgressionModule(Asset("ProgressionModuleConfig")));
            Add<IDatabasesHolder>(new DatabasesHolder(Asset("DatabasesHolderConfig")));
            var screen = new ScreenModule(Asset("ScreenModuleConfig"));
            Add<IScreenModule>(screen);
            Add<ISoundModule>(new SoundModule(Asset("SoundModuleConfig")));
            Add<IInventoryModule>(new InventoryModule(Asset("InventoryModuleConfig")));
            Add<IArmoryModule>(new ArmoryModule(Asset("ArmoryModuleConfig")));
            Add<IIconModule>(new IconModule(Asset("IconModuleConfig")));
            Add<IGameSessionModule>(new GameSessionModule(Asset("GameSessionModuleConfig")));
            Add<IRewardModule>(new RewardModule(Asset("RewardModuleConfig")));
            // The stat displayers follow the game phases, which only look the board module up here.
            Register<IBoardModule>(new BoardModule(Asset("BoardModuleConfig")));
            Add<IGamePhasesModule>(new GamePhasesModule(Asset("GamePhasesModuleConfig")));
            Add<ITutorialModule>(new TutorialModule(Asset("TutorialModuleConfig")));
            save.LoadGameSaveOrInit();
            save.SaveGameSave();
            // As the engine restores the player's language; the texts checked are in English.
            LocalizationManager.CurrentLanguage = "English";
            Wait(screen.InitBaseState());

            // As a click on an empty slot of the new-game panel does.
            save.CreateSlotSave(ESlots.SLOT_0);
            save.SelectedSlot = ESlots.SLOT_0;
        }

        public override void Dispose()
        {
            base.Dispose();
            Console.SetOut(console);
        }

        public static T Module<T>() where T : IBaseModule
        {
            return GameEngine.Module<T>();
        }

        /// <summary>What the player sees: the active UI as the device's "show" prints it.</summary>
        public static string Screen()
        {
            return DeviceEvents.Screen();
        }

        public static void Click(string path)
        {
            DeviceEvents.Handle("click " + path);
        }

        /// <summary>Runs frames until done, as the player waits.</summary>
        public static void Until(Func<bool> done, int frames = 300)
        {
            Assert.True(EngineLoop.RunUntil(done, frames), Screen() + log);
        }

        /// <summary>Nothing went wrong on the way: no error or exception was logged.</summary>
        public static void NoErrors()
        {
            Assert.False(log.ToString().Contains("Error") || log.ToString().Contains("Exception"), log.ToString());
        }

        /// <summary>The tutorial as a slot that has skipped it and seen the map's reveal has it.</summary>
        public static void PastTutorial()
        {
            ITutorialModule tutorial = Module<ITutorialModule>();
            tutorial.SkipTutorial();
            tutorial.NotifyTutorialCompleted(ETutorialSteps.MapRevealed);
        }

        /// <summary>Enters the map as the session does, and waits until it is shown and done with its entry.</summary>
        public static MapScreen EnterMap()
        {
            Module<IGameSessionModule>().EnterMap();
            Until(() => Module<IScreenModule>().IsShown(EScreen.Map));
            EngineLoop.RunFrames(15);
            return Module<IScreenModule>().GetScreen<MapScreen>(EScreen.Map);
        }

        /// <summary>Picks the Endless Dungeon on the map (already entered) at Hard and starts it, which opens character selection.</summary>
        public static CharacterSelectionScreen OpenCharacterSelection()
        {
            Click("Screens/Map(Clone)/Endless");
            Until(() => GameObject.Find("Screens/Map(Clone)/QuestInfo/Xp") != null && GameObject.Find("Screens/Map(Clone)/QuestInfo/Xp").GetComponent<TextMeshProUGUI>().text == "100xp");
            Click("Screens/Map(Clone)/QuestInfo/Hard");
            Click("Screens/Map(Clone)/QuestInfo/Start");
            Until(() => Module<IScreenModule>().IsShown(EScreen.CharacterSelection) && !Module<IScreenModule>().IsShown(EScreen.Map));
            EngineLoop.RunFrames(15);
            return Module<IScreenModule>().GetScreen<CharacterSelectionScreen>(EScreen.CharacterSelection);
        }

        public static void Wait(Coroutine routine)
        {
            Run(routine);
        }

        private static string Bundle()
        {
            var graph = new StringBuilder();
            var nodeRefs = new StringBuilder();
            var nodes = new StringBuilder();
            for (int i = 0; i < Quests.Length; i++)
            {
                string sep = i == 0 ? "" : ", ";
                graph.Append(sep).Append("{\"quest\": {\"id\": \"" + Quests[i] + "\"}, \"requisites\": [" + (i == 0 ? "" : "{\"id\": {\"id\": \"" + Quests[i - 1] + "\"}}") + "]}");
                string node = "Scroll/Content/Nodes/Node" + i;
                nodeRefs.Append(sep).Append("{\"$ref\": \"" + node + "\"}");
                nodes.Append(sep).Append("{\"name\": \"Node" + i + "\", \"components\": [{\"$type\": \"RectTransform\", \"localPosition\": [" + (i * 250) + ", 0, 0]}, {\"$type\": \"QuestNode\", \"questId\": {\"id\": \"" + Quests[i] + "\"},"
                    + " \"questButton\": {\"$ref\": \"" + node + "/Button\"}, \"supportImage\": {\"$ref\": \"" + node + "/Button\"}, \"iconImage\": {\"$ref\": \"" + node + "/Button\"},"
                    + " \"selectedNodeWrapper\": " + Wrapper(node + "/Selected") + ", \"completedNodeWrapper\": " + Wrapper(node + "/Completed") + "}],"
                    + " \"children\": [{\"name\": \"Button\", \"components\": [{\"$type\": \"Image\"}, {\"$type\": \"Button\"}]}, " + WrapperObject("Selected") + ", " + WrapperObject("Completed") + "]}");
            }
            var difficulties = new StringBuilder();
            string[] names = { "Normal", "Hard", "Horrific" };
            for (int i = 0; i < names.Length; i++)
            {
                difficulties.Append("{\"name\": \"" + names[i] + "\", \"components\": [{\"$type\": \"Button\", \"onClick\": {\"m_PersistentCalls\": [{\"m_Target\": {\"$ref\": \"QuestInfo\", \"$component\": \"QuestInfoDisplayer\"}, \"m_MethodName\": \"OnDifficultyClick\", \"m_Mode\": \"Int\", \"m_IntArgument\": " + i + "}]}}]}, ");
            }
            string hints = Hint("ArmoryHint") + ", " + Hint("XpHint");

            string text = "{\"$bundle\": {" + Configs + MapPrefab + CharacterSelectionPrefab + Heroes().TrimEnd(',') + "\n}}";
            text = text.Replace("$GRAPH", graph.ToString()).Replace("$NODEREFS", nodeRefs.ToString()).Replace("$NODES", nodes.ToString())
                .Replace("$DIFFICULTIES", difficulties.ToString()).Replace("$HINTS", hints).Replace("$SPELLDB", SpellDatabase()).Replace("$SPELLPREFABS", Spell("Strike", "AtWill") + Spell("Cleave", "AtWill") + Spell("Smite", "Daily"))
                .Replace("$SLOTS", PowerSelectorSlot(0) + ", " + PowerSelectorSlot(1)).Replace("$PORTRAITS", Portrait(0) + ", " + Portrait(1) + ", " + Portrait(2))
                .Replace("$SELECTORS", Selector(0) + ", " + Selector(1) + ", " + Selector(2) + ", " + Selector(3))
                .Replace("$QUEST(Tutorial)", Quest("Tutorial", 1)).Replace("$QUEST(Q1)", Quest("Q1", 10)).Replace("$QUEST(EndlessDungeon)", Quest("EndlessDungeon", 100));
            return text;
        }

        /// <summary>The four heroes: their entity database and prefabs, each with a visual for the 3D preview.</summary>
        private static string Heroes()
        {
            string[] ids = { "Artus", "Asharra", "Birdsong", "Dragonbait" };
            var database = new StringBuilder();
            var prefabs = new StringBuilder();
            for (int i = 0; i < ids.Length; i++)
            {
                database.Append(i == 0 ? "" : ", ").Append("{\"id\": {\"id\": \"" + ids[i] + "\"}, \"assetPath\": {\"assetBundle\": \"map\", \"assetName\": \"Hero" + ids[i] + "\"}}");
                prefabs.Append("\n  \"Hero" + ids[i] + "\": {\"$type\": \"GameObject\", \"name\": \"" + ids[i] + "\", \"components\": [{\"$type\": \"StatsSystem\", \"defaultStatsSets\": [\"HeroStats\"]},"
                    + " {\"$type\": \"BaseHero\", \"id\": {\"id\": \"" + ids[i] + "\"}, \"teamId\": {\"id\": \"Heroes\"}, \"type\": \"Hero\", \"genericToolTipInfos\": {}, \"visualAsset\": {\"assetBundle\": \"map\", \"assetName\": \"HeroVisual\"}}]},");
            }
            return "\n  \"Entities\": {\"$type\": \"EntityDatabase\", \"database\": [" + database + "]}," + prefabs;
        }

        private static string SpellDatabase()
        {
            string[] ids = { "Strike", "Cleave", "Smite" };
            return string.Join(", ", Array.ConvertAll(ids, id => "{\"id\": {\"id\": \"" + id + "\"}, \"assetPath\": {\"assetBundle\": \"map\", \"assetName\": \"" + id + "\"}}"));
        }

        private static string Spell(string id, string powerType)
        {
            return "\n  \"" + id + "\": {\"$type\": \"GameObject\", \"name\": \"" + id + "\", \"components\": [{\"$type\": \"AttackSpell\", \"id\": {\"id\": \"" + id + "\"}, \"icon\": {\"id\": \"Hero\"},"
                + " \"powerType\": \"" + powerType + "\", \"powerSubType\": \"None\", \"autoHit\": true,"
                + " \"title\": \"IntroductionScreen/Continue_ID\", \"description\": \"IntroductionScreen/Continue_ID\", \"targetDescription\": \"IntroductionScreen/Continue_ID\", \"specialEffectDescription\": \"IntroductionScreen/Continue_ID\","
                + " \"targetValidation\": [], \"baseEffects\": [], \"missEffects\": [], \"hitEffects\": [], \"critEffects\": []}]},";
        }

        private static string PowerSelectorSlot(int i)
        {
            return "{\"name\": \"Slot" + i + "\", \"components\": [{\"$type\": \"RectTransform\"}, {\"$type\": \"Image\"}, {\"$type\": \"IconItem\"}, {\"$type\": \"ToolTipDisplayer\"},"
                + " {\"$type\": \"Button\", \"onClick\": {\"m_PersistentCalls\": [{\"m_Target\": {\"$ref\": \"Powers\", \"$component\": \"HeroPowerSelector\"}, \"m_MethodName\": \"OnSlotClick\", \"m_Mode\": \"Int\", \"m_IntArgument\": " + i + "}]}}]}";
        }

        private static string Portrait(int i)
        {
            string path = "Team/P" + i;
            return "{\"name\": \"P" + i + "\", \"components\": [{\"$type\": \"RectTransform\"}, {\"$type\": \"ToolTipDisplayer\"}, {\"$type\": \"TeamDisplayerItem\", \"heroPortrait\": {\"$ref\": \"" + path + "/Portrait\"},"
                + " \"lockImage\": {\"$ref\": \"" + path + "/Lock\"}, \"emptySlotImage\": {\"$ref\": \"" + path + "/Empty\"}, \"slotUnlockTooltip\": {\"$ref\": \"" + path + "\"}}],"
                + " \"children\": [{\"name\": \"Portrait\", \"active\": false, \"components\": [{\"$type\": \"Image\"}]}, {\"name\": \"Lock\"}, {\"name\": \"Empty\"}]}";
        }

        private static string Selector(int i)
        {
            string path = "Hero" + i;
            string target = "{\"$ref\": \"" + path + "\", \"$component\": \"HeroCustomizeSelector\"}";
            return "{\"name\": \"Hero" + i + "\", \"components\": [{\"$type\": \"Image\"}, {\"$type\": \"HeroCustomizeSelector\", \"heroCustomizeButton\": {\"$ref\": \"" + path + "/Customize\"},"
                + " \"heroGearCustomizeButton\": {\"$ref\": \"" + path + "/Gear\"}, \"supportImage\": {\"$ref\": \"" + path + "\"}, \"heroName\": {\"$ref\": \"" + path + "/Name\"}, \"heroClass\": {\"$ref\": \"" + path + "/Name\"},"
                + " \"heroSelectedButton\": {\"$ref\": \"" + path + "/Selected\"}, \"heroNotSelectedButton\": {\"$ref\": \"" + path + "/NotSelected\"}, \"heroIcon\": {\"$ref\": \"" + path + "/Icon\"}, \"teamDisplayer\": {\"$ref\": \"Team\"}}],"
                + " \"children\": [{\"name\": \"Name\", \"components\": [{\"$type\": \"TextMeshProUGUI\"}]}, {\"name\": \"Icon\", \"components\": [{\"$type\": \"Image\"}, {\"$type\": \"HeroIcon\"}]},"
                + " {\"name\": \"Customize\", \"components\": [{\"$type\": \"Button\", \"onClick\": {\"m_PersistentCalls\": [{\"m_Target\": " + target + ", \"m_MethodName\": \"OnCustomizeHeroClick\"}]}}]},"
                + " {\"name\": \"Gear\", \"components\": [{\"$type\": \"Button\"}]},"
                + " {\"name\": \"Selected\", \"components\": [{\"$type\": \"Button\", \"onClick\": {\"m_PersistentCalls\": [{\"m_Target\": " + target + ", \"m_MethodName\": \"OnHeroUnselectClick\"}]}}]},"
                + " {\"name\": \"NotSelected\", \"components\": [{\"$type\": \"Button\", \"onClick\": {\"m_PersistentCalls\": [{\"m_Target\": " + target + ", \"m_MethodName\": \"OnHeroSelectClick\"}]}}]}]}";
        }

        private static string Wrapper(string path)
        {
            return "{\"mainParent\": {\"$ref\": \"" + path + "\"}, \"normalNode\": {\"$ref\": \"" + path + "/Normal\"}, \"HardNode\": {\"$ref\": \"" + path + "/Hard\"}, \"horrificNode\": {\"$ref\": \"" + path + "/Horrific\"}}";
        }

        private static string WrapperObject(string name)
        {
            return "{\"name\": \"" + name + "\", \"active\": false, \"children\": [{\"name\": \"Normal\"}, {\"name\": \"Hard\"}, {\"name\": \"Horrific\"}]}";
        }

        private static string Hint(string name)
        {
            string step = name == "ArmoryHint" ? "ArmoryHint" : "XpBarHint";
            return "{\"name\": \"" + name + "\", \"components\": [{\"$type\": \"TutorialToolTipDisplayer\", \"tutorialStep\": \"" + step + "\", \"toolTip\": {\"$ref\": \"" + name + "/Tip\"},"
                + " \"title\": {\"$ref\": \"" + name + "/Tip\"}, \"text\": {\"$ref\": \"" + name + "/Tip\"}, \"titleLocId\": \"IntroductionScreen/Continue_ID\", \"textLocId\": \"IntroductionScreen/Continue_ID\"}],"
                + " \"children\": [{\"name\": \"Tip\", \"active\": false, \"components\": [{\"$type\": \"TextMeshProUGUI\"}], \"children\": [{\"name\": \"Close\", \"components\": [{\"$type\": \"Button\","
                + " \"onClick\": {\"m_PersistentCalls\": [{\"m_Target\": {\"$ref\": \"" + name + "\", \"$component\": \"TutorialToolTipDisplayer\"}, \"m_MethodName\": \"OnCloseClick\"}]}}]}]}]}";
        }

        /// <summary>A quest's data prefab: per difficulty its objective text, recommendation and reward (gold = xp = base x difficulty).</summary>
        private static string Quest(string id, int baseGold)
        {
            var objectives = new StringBuilder();
            var children = new StringBuilder();
            var recommendations = new StringBuilder();
            var rewards = new StringBuilder();
            string[] difficulties = { "Normal", "Hard", "Horrific" };
            for (int i = 0; i < difficulties.Length; i++)
            {
                string sep = i == 0 ? "" : ", ";
                int gold = baseGold * (1 << i);
                objectives.Append(sep).Append("{\"objectiveLocId\": \"" + id + " " + difficulties[i] + " objective\", \"difficulty\": \"" + difficulties[i] + "\"}");
                recommendations.Append(sep).Append("{\"$ref\": \"Recommendation" + i + "\"}");
                rewards.Append(sep).Append("{\"$ref\": \"Reward" + i + "\"}");
                children.Append(sep).Append("{\"name\": \"Recommendation" + i + "\", \"components\": [{\"$type\": \"Recommendation\", \"difficulty\": \"" + difficulties[i] + "\", \"numberOfHeroes\": " + (i + 2) + ", \"descriptionLocId\": \"{0} heroes\"}]}, ");
                children.Append("{\"name\": \"Reward" + i + "\", \"components\": [{\"$type\": \"QuestReward\", \"difficulty\": \"" + difficulties[i] + "\", \"gold\": " + gold + ", \"exp\": " + gold + ", \"chestCount\": " + (i + 1) + "}]}");
            }
            return "{\"$type\": \"GameObject\", \"name\": \"" + id + "\", \"components\": [{\"$type\": \"QuestData\", \"questId\": {\"id\": \"" + id + "\"}, \"titleLocId\": \"" + (id == "Tutorial" ? "MapScreen/Quest/Tutorial/Title_ID" : id + " title") + "\", \"descriptionLocId\": \"" + id + " lore\","
                + " \"objectivesLoc\": [" + objectives + "], \"recommendations\": [" + recommendations + "], \"rewards\": [" + rewards + "],"
                + " \"prerequisites\": [], \"objectives\": [], \"narratives\": [], \"victoryConditions\": [], \"defeatConditions\": []}],"
                + " \"children\": [" + children + "]}";
        }
    }
}
