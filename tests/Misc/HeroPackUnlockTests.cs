using System.Collections;
using System.Reflection;
using Core.DataTypes;
using Core.Enum;
using Modules.Inventory;
using Steamworks;
using TMPro;
using Tests.Progression;
using UnityEngine;
using Xunit;

namespace Tests.Misc
{
    /// <summary>
    /// The map's entry step that shows each newly owned hero pack: the pack's popup from a test
    /// bundle, closed by its button and its outro's animation event.
    /// </summary>
    public class HeroPackUnlockTests : ProgressionGame
    {
        private static readonly GenericId Explorer = new GenericId("ExplorerPack");

        private const string Assets = @"
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [], ""states"": [],
    ""screens"": [{""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""SaveSpinner""}},
      {""screen"": ""HeroPackUnlockPopup"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""PackPopup""}}]},
  ""ItemDatabase"": {""$type"": ""ItemDatabase"", ""items"": []},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": ""ItemDatabase"",
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [],
    ""heroPackSystemConfig"": {""packs"": [{""packId"": {""id"": ""ExplorerPack""}, ""steamAppId"": 9001, ""packImage"": {""id"": """"},
      ""packName"": ""MapScreen/Quest/Tutorial/Title_ID"", ""analyticPackId"": ""explorer""}]}},
  ""PackAnimator"": {""$type"": ""RuntimeAnimatorController"", ""defaultState"": ""Hidden"", ""states"": [{""name"": ""Hidden"", ""length"": 1, ""loop"": true},
    {""name"": ""ANIM_HeroPackUnlock-INTRO"", ""length"": 0.3, ""next"": ""Idle""}, {""name"": ""Idle"", ""length"": 1, ""loop"": true},
    {""name"": ""Out"", ""length"": 0.3, ""next"": ""Hidden"", ""events"": [{""time"": 0.3, ""functionName"": ""OnAnimOutDone""}]}],
    ""transitions"": [{""trigger"": ""out"", ""to"": ""Out""}]},
  ""PackPopup"": {""$type"": ""GameObject"", ""name"": ""PackPopup"",
    ""components"": [{""$type"": ""Canvas""}, {""$type"": ""Animator"", ""runtimeAnimatorController"": ""PackAnimator""},
      {""$type"": ""HeroPackUnlockPopup"", ""packImage"": {""$ref"": ""Icon""}, ""title"": {""$ref"": ""Title""}, ""description"": {""$ref"": ""Description""}, ""animator"": {""$ref"": """"}}],
    ""children"": [{""name"": ""Icon"", ""components"": [{""$type"": ""Image""}, {""$type"": ""IconItem"", ""icon"": {""$ref"": ""Icon""}}]},
      {""name"": ""Title"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}, {""name"": ""Description"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
      {""name"": ""Close"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""HeroPackUnlockPopup""}, ""m_MethodName"": ""OnCloseClick""}]}}]}]}
";

        public HeroPackUnlockTests() : base(Assets)
        {
        }

        protected override void AddModules()
        {
            Add<IInventoryModule>(new InventoryModule(Asset("InventoryModuleConfig")));
        }

        [Fact]
        public void AnOwnedPackIsUnlockedOnMapEntry_ItsPopupShownUntilClosed()
        {
            SteamManager.SetDlcOwned(new AppId_t(9001), true);
            Start();
            MapScreen map = new GameObject("Map").AddComponent<MapScreen>();
            bool done = false;
            GameEngine.CoroutineRunner(Then((IEnumerator)typeof(MapScreen).GetMethod("DisplayHeroPackUnlocks", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(map, null), () => done = true));

            Assert.True(EngineLoop.RunUntil(() => Screens.IsShown(EScreen.HeroPackUnlockPopup), 30));
            Assert.True(GameEngine.Module<IInventoryModule>().PackSystem.IsPackUnlocked(Explorer));
            Assert.Equal("Tutorial", Screens.GetScreen<HeroPackUnlockPopup>(EScreen.HeroPackUnlockPopup).transform.Find("Title").GetComponent<TextMeshProUGUI>().text);
            EngineLoop.RunFrames(30);
            Assert.False(done);

            DeviceEvents.Handle("click PackPopup(Clone)/Close");
            Assert.True(EngineLoop.RunUntil(() => done, 30));
            Assert.False(Screens.IsScreenLoaded(EScreen.HeroPackUnlockPopup));
            Assert.Empty(GameEngine.Module<IInventoryModule>().PackSystem.GetPackToUnlock());
        }
    }
}
