using System.Collections.Generic;
using System.Reflection;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Achievement;
using Modules.AttackSpell;
using Modules.Camera;
using Modules.Character;
using Modules.Database;
using Modules.Entity;
using Modules.GameSession;
using Modules.Progression;
using Modules.Save;
using Modules.Screen;
using Xunit;

namespace Tests.Characters
{
    /// <summary>
    /// A hero's attack spell on a monster, through the modules a character's Awake and damage path
    /// read: the entities come from the entity module, the spell and the status from the
    /// databases, the damage shows as HUD floating text through the camera.
    /// </summary>
    public class CombatTests : TestGame
    {
        private const string Bundle = @"{""$bundle"": {
  ""SaveModuleConfig"": {""$type"": ""SaveModuleConfig""},
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [], ""states"": [],
    ""screens"": [{""screen"": ""Hud"", ""prefab"": {""assetBundle"": ""combat"", ""assetName"": ""Hud""}}]},
  ""Hud"": {""$type"": ""GameObject"", ""name"": ""Hud"", ""components"": [{""$type"": ""HudScreen"", ""floatingTextSystem"": {""$ref"": ""Texts""}, ""powerSelector"": {""$ref"": ""Powers""}}],
    ""children"": [{""name"": ""Texts"", ""components"": [{""$type"": ""FloatingTextSystem"", ""itemPrefab"": ""FloatingText""}]},
      {""name"": ""Powers"", ""components"": [{""$type"": ""PowerSelector""}]}]},
  ""FloatingText"": {""$type"": ""GameObject"", ""name"": ""FloatingText"",
    ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""FloatingTextItem"", ""defaultText"": {""$ref"": ""Text""}, ""textLinks"": [], ""speed"": 1, ""duration"": 1}],
    ""children"": [{""name"": ""Text"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""TextMeshProUGUI""}]}]},
  ""CameraModuleConfig"": {""$type"": ""CameraModuleConfig"", ""cameraPrefab"": {""assetBundle"": ""combat"", ""assetName"": ""GameCamera""}, ""planeConfig"": {}, ""shakes"": []},
  ""GameCamera"": {""$type"": ""GameObject"", ""name"": ""GameCamera"",
    ""components"": [{""$type"": ""GameCamera"", ""holder"": {""$ref"": ""Holder""}, ""support"": {""$ref"": ""Holder/Support""}, ""gameCamera"": {""$ref"": ""Holder/Support/Camera""}}],
    ""children"": [{""name"": ""Holder"", ""children"": [{""name"": ""Support"", ""children"": [{""name"": ""Camera"", ""components"": [{""$type"": ""Camera""}]}]}]}]},
  ""EntityModuleConfig"": {""$type"": ""EntityModuleConfig"", ""monsterConfigs"": [],
    ""entityDatabase"": {""assetBundle"": ""combat"", ""assetName"": ""Entities""},
    ""heroConfigs"": [{""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""ArtusCimber""}, ""hero"": ""ArtusCimber"", ""heroSpells"": ""NoSpells""}, {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Asharra""}, ""hero"": ""Asharra"", ""heroSpells"": ""NoSpells""},
      {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Birdsong""}, ""hero"": ""Birdsong"", ""heroSpells"": ""NoSpells""}, {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Dragonbait""}, ""hero"": ""Dragonbait"", ""heroSpells"": ""NoSpells""}]},
  ""NoSpells"": {""$type"": ""HeroAttackSpellDatabase"", ""spellSlots"": [], ""spells"": []},
  ""Entities"": {""$type"": ""EntityDatabase"", ""database"": [
    {""id"": {""id"": ""Squire""}, ""assetPath"": {""assetBundle"": ""combat"", ""assetName"": ""Squire""}},
    {""id"": {""id"": ""Goblin""}, ""assetPath"": {""assetBundle"": ""combat"", ""assetName"": ""Goblin""}}]},
  ""ProgressionModuleConfig"": {""$type"": ""ProgressionModuleConfig"", ""playerConfig"": {""$type"": ""PlayerProgressionConfig"", ""baseXpPerLevel"": 100, ""slotUnlockLevel"": [1, 1], ""chestUnlockLevel"": []}, ""difficulties"": [], ""leaderboards"": [],
    ""questGraphConfig"": {""$type"": ""QuestGraphConfig"", ""questGraph"": []}},
  ""GameSessionModuleConfig"": {""$type"": ""GameSessionModuleConfig""},
  ""AchievementModuleConfig"": {""$type"": ""AchievementModuleConfig""},
  ""DatabasesHolderConfig"": {""$type"": ""DatabasesHolderConfig"",
    ""attackSpellDatabase"": {""assetBundle"": ""combat"", ""assetName"": ""AttackSpells""},
    ""statusDatabase"": {""assetBundle"": ""combat"", ""assetName"": ""Statuses""},
    ""questDatabase"": {""assetBundle"": ""combat"", ""assetName"": ""Quests""},
    ""spellCardDatabase"": {""assetBundle"": ""combat"", ""assetName"": ""SpellCards""}},
  ""Quests"": {""$type"": ""QuestDatabase"", ""database"": []},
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
  ""HeroStats"": {""$type"": ""DefaultStatsSet"", ""stats"": [
    {""stat"": ""HitPoints"", ""value"": 10, ""min"": 0, ""max"": 10},
    {""stat"": ""AttackMultiplier"", ""value"": 100, ""min"": 0, ""max"": 1000},
    {""stat"": ""DamageMultiplier"", ""value"": 100, ""min"": 0, ""max"": 1000}]},
  ""GoblinStats"": {""$type"": ""DefaultStatsSet"", ""stats"": [
    {""stat"": ""HitPoints"", ""value"": 6, ""min"": 0, ""max"": 6},
    {""stat"": ""ArmorClass"", ""value"": 10, ""min"": 0, ""max"": 100}]},
  ""Squire"": {""$type"": ""GameObject"", ""name"": ""Squire"", ""components"": [
    {""$type"": ""StatsSystem"", ""defaultStatsSets"": [""HeroStats""]},
    {""$type"": ""BaseHero"", ""id"": {""id"": ""Squire""}, ""teamId"": {""id"": ""Heroes""}, ""type"": ""Hero"", ""genericToolTipInfos"": {}}]},
  ""Goblin"": {""$type"": ""GameObject"", ""name"": ""Goblin"", ""components"": [
    {""$type"": ""StatsSystem"", ""defaultStatsSets"": [""GoblinStats""]},
    {""$type"": ""BaseMonster"", ""id"": {""id"": ""Goblin""}, ""teamId"": {""id"": ""Monsters""}, ""type"": ""Monster"", ""genericToolTipInfos"": {},
      ""killReward"": {""exp"": 0, ""gold"": 0}}]}
}}";

        public CombatTests() : base("combat")
        {
            ForgetEntityModule();
            WriteLocalCopy(Bundle);
            StartEngine();

            Add<ISaveModule>(new SaveModule(Asset("SaveModuleConfig")));
            Add<IEntityModule>(new EntityModule(Asset("EntityModuleConfig")));
            Add<IProgressionModule>(new ProgressionModule(Asset("ProgressionModuleConfig")));
            Add<IDatabasesHolder>(new DatabasesHolder(Asset("DatabasesHolderConfig")));
            Add<IScreenModule>(new ScreenModule(Asset("ScreenModuleConfig")));
            Add<ICameraModule>(new CameraModule(Asset("CameraModuleConfig")));
            // A board game's own modules, out of a quest: the session keeps its default difficulty
            // and the achievements only look at a natural 20, which no roll here gives.
            Register<IGameSessionModule>(new GameSessionModule(Asset("GameSessionModuleConfig")));
            Register<IAchievementModule>(new AchievementModule(Asset("AchievementModuleConfig")));
            Run(GameEngine.Module<IScreenModule>().LoadScreen(EScreen.Hud));
        }

        public override void Dispose()
        {
            base.Dispose();
            ForgetEntityModule();
        }

        /// <summary>
        /// HeroUtil keeps the first entity module it finds for the whole run, as the game has one;
        /// each test's engine has its own.
        /// </summary>
        private static void ForgetEntityModule()
        {
            typeof(HeroUtil).GetField("entityModule", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        private static T Spawn<T>(string id) where T : BaseCharacter
        {
            IEntityRequest request = GameEngine.Module<IEntityModule>().GetEntityRequest(id);
            Run(request);
            return (T)request.entity;
        }

        [Fact]
        public void TheDieDecidesTheHit_AShieldStatusBlocksTheDamage_TheKillingBlowRaisesOnDie()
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
        }
    }
}
