using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using Modules.Character;
using Modules.GamePhases;
using Modules.Progression;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Quest
{
    /// <summary>
    /// Quest_01 played from the Player's start on the shipped data: a new game on the map, the
    /// quest's node and Start, two heroes, then the board as a user plays it with clicks on its
    /// squares and the HUD's buttons.
    /// </summary>
    public abstract class QuestGame : ShippedGame
    {
        protected const string Hud = "Hud(Clone)/";
        protected const string HeroSection = Hud + "General/Phases/Hero/";

        protected static GamePhasesModule Phases => (GamePhasesModule)GameEngine.Module<IGamePhasesModule>();

        protected static IBoardModule Board => GameEngine.Module<IBoardModule>();

        /// <summary>
        /// A new game on the map; then Quest_01's node, Start, the party picked on character
        /// selection and its Start; the dice are seeded before the board is set up. Ends once the
        /// quest's opening narrative is closed and the first hero may play.
        /// </summary>
        protected void StartQuest01(int seed, params string[] heroes)
        {
            StartToTheMainMenu();
            NewGameToTheMap();
            StartQuestOnTheMap("Node1/Button", "Quest 1: The Cellar", seed, heroes);
        }

        /// <summary>A narrative shown, closed with a key once its intro is done.</summary>
        protected void CloseNarrative()
        {
            WaitFor("Narrative(Clone)/Centered");
            WaitUntil(() => Phases.IsPaused);
            EngineLoop.RunFrames(15);
            DeviceEvents.Handle("key Space");
            WaitUntil(() => GameObject.Find("Narrative(Clone)") == null && !Phases.IsPaused);
        }

        /// <summary>The current hero walks to a square it can explore beyond, where one is in reach.</summary>
        protected void WalkToAnEdge()
        {
            BaseHero hero = Phases.CurrentHero;
            SquareId edge = Board.GetAvailableSquaresForMovement(hero, SquareOf(hero), hero.Speed)
                .FirstOrDefault(s => Board.GetExplorableDirection(s).Count > 0);
            if (edge != null)
                Act(edge);
        }

        /// <summary>Runs frames until a hero may act in the hero phase.</summary>
        protected void WaitForHeroTurn(int frames = 1500)
        {
            WaitUntil(() => Phases.CurrentPhase is HeroPhase && Phases.CanEndTurn, frames, "no hero turn");
        }

        /// <summary>A click on the board's square, as the mouse gives it to the square selector.</summary>
        protected void ClickSquare(SquareId square)
        {
            TileId tile = Board.GetTileIdFromSquare(square);
            Click(string.Format("Board/Tile_{0}x{1}/Square_{2}x{3}", tile.x, tile.y, square.x, square.y));
        }

        /// <summary>Clicks the square, then waits until the hero may act again, or its turn is over.</summary>
        protected void Act(SquareId square)
        {
            BaseHero hero = Phases.CurrentHero;
            ClickSquare(square);
            WaitUntil(() => !Phases.CanEndTurn);
            WaitUntil(() => Phases.CanEndTurn || Phases.CurrentHero != hero || !(Phases.CurrentPhase is HeroPhase), 1500);
        }

        /// <summary>
        /// Ends the turn, then plays as a user does until the next hero's turn: the encounter's
        /// Continue, the quiet popup's choice, the narratives and the level-ups on the way.
        /// </summary>
        protected void EndTurn()
        {
            Click(HeroSection + "EndTurn");
            WaitUntil(() => !(Phases.CurrentPhase is HeroPhase));
            PlayUntilAHeroTurn();
        }

        protected void PlayUntilAHeroTurn()
        {
            WaitUntil(() =>
            {
                if (Phases.CurrentPhase is HeroPhase && Phases.CanEndTurn || Phases.CurrentPhase is GameOverPhase)
                    return true;
                Answer();
                return false;
            }, 3000, "no next turn");
        }

        private int answerFrames;

        /// <summary>The narratives' texts Answer has read and closed, in order.</summary>
        protected readonly System.Collections.Generic.List<string> Narratives = new System.Collections.Generic.List<string>();

        /// <summary>What the test watches on the screen each frame Answer runs.</summary>
        protected System.Action Watch;

        /// <summary>
        /// What a user does with the screen the game waits on: Continue on the encounter, a choice
        /// in the quiet popup, a key on a narrative (its text kept in Narratives), Skip and Continue
        /// on the level-up screen, the first item to scrap when an inventory is full.
        /// </summary>
        protected void Answer()
        {
            Watch?.Invoke();
            // A click or key every few frames, once the screen's intro is done.
            if (++answerFrames % 20 != 0)
                return;
            foreach (string button in new[] { Hud + "General/Phases/Encounter/Continue", "ItsQuietPopup(Clone)/Encounter",
                "LevelUpScreen(Clone)/Panel/Phase1/Skip", "LevelUpScreen(Clone)/Panel/Phase2/Continue", "FullInventoryPopup(Clone)/Choices/HudDynamicSlot(Clone)" })
            {
                if (GameObject.Find(button) != null)
                    DeviceEvents.Handle("click " + button);
            }
            GameObject narrative = GameObject.Find("Narrative(Clone)/Centered");
            if (narrative == null)
                return;
            string text = narrative.GetComponent<TMPro.TextMeshProUGUI>().text;
            if (Narratives.LastOrDefault() != text)
                Narratives.Add(text);
            DeviceEvents.Handle("key Space");
        }

        /// <summary>Of the squares the hero can walk to this turn, the nearest to target.</summary>
        protected static SquareId ReachableSquareNear(SquareId target)
        {
            BaseHero hero = Phases.CurrentHero;
            var squares = Board.GetAvailableSquaresForMovement(hero, SquareOf(hero), hero.Speed);
            squares.Add(SquareOf(hero));
            return squares.OrderBy(s => System.Math.Abs(s.x - target.x) + System.Math.Abs(s.y - target.y)).First();
        }

        protected static SquareId SquareOf(IEntity entity)
        {
            return Board.GetSquareIdFromEntity(entity);
        }

        protected static int HitPoints(IEntity entity)
        {
            return ((BaseCharacter)entity).GetStat(EStat.HitPoints);
        }

        /// <summary>
        /// On the map: the quest node at path (under the map's nodes), its Start once its title
        /// shows, the party picked on character selection and its Start; the dice are seeded before the board is set
        /// up. Ends at the first hero turn.
        /// </summary>
        protected void StartQuestOnTheMap(string node, string title, int seed, params string[] heroes)
        {
            Click("Map(Clone)/Scroll/Content/Nodes/" + node);
            WaitUntil(() => GameObject.Find("Map(Clone)/QuestInfo/Title")?.GetComponent<TMPro.TextMeshProUGUI>().text == title);
            Click("Map(Clone)/QuestInfo/Start");
            // Character selection's hero cards stand in the order of its heroIds.
            string[] cards = { "ArtusCimber", "Asharra", "Birdsong", "Dragonbait" };
            // The last party stays picked; only the heroes it lacks are clicked.
            foreach (string hero in heroes)
            {
                string card = "CharacterSelection(Clone)/Heroes/Hero" + System.Array.IndexOf(cards, hero);
                WaitUntil(() => GameObject.Find(card + "/Selected") != null || GameObject.Find(card + "/NotSelected") != null);
                if (GameObject.Find(card + "/NotSelected") != null)
                    Click(card + "/NotSelected");
            }
            UnityEngine.Random.InitState(seed);
            Click("CharacterSelection(Clone)/StartButton");
            WaitFor("GameLoading(Clone)/Fill");
            WaitFor("Narrative(Clone)/Centered", 1500);
            CloseNarrative();
            WaitForHeroTurn();
        }

        /// <summary>
        /// Plays on as a user would until the game is over: a hero beside a living monster or villain
        /// strikes it with its first power when that is ready, one that sees one walks to it, the
        /// others walk to an edge to explore while the party has explored fewer than explore tiles;
        /// then the turn ends.
        /// </summary>
        protected void PlayToTheEnd(int turns = 60, int explore = int.MaxValue)
        {
            for (int turn = 0; turn < turns && !(Phases.CurrentPhase is GameOverPhase); turn++)
            {
                if (!(Phases.CurrentPhase is HeroPhase && Phases.CanEndTurn))
                {
                    PlayUntilAHeroTurn();
                    continue;
                }
                BaseHero hero = Phases.CurrentHero;
                BaseMonster monster = Phases.Heroes.SelectMany(h => h.Monsters).Concat(Phases.Bosses).OfType<BaseMonster>().Where(m => !m.IsDead())
                    .OrderBy(m => Distance(hero, m)).FirstOrDefault();
                if (monster == null)
                {
                    if (Explored() < explore)
                        WalkToAnEdge();
                }
                else if (Distance(hero, monster) > 1)
                    Act(ReachableSquareNear(SquareOf(monster)));
                if (monster != null && Phases.CurrentHero == hero && Phases.CanEndTurn && Phases.HeroCanDoAction && Distance(hero, monster) == 1
                    && GameObject.Find(Hud + "Player/Powers/Slot0")?.GetComponent<Button>().interactable == true)
                {
                    Click(Hud + "Player/Powers/Slot0");
                    ClickSquare(SquareOf(monster));
                    WaitUntil(() => !Phases.CanEndTurn);
                    WaitUntil(() =>
                    {
                        Answer();
                        return Phases.CanEndTurn || !(Phases.CurrentPhase is HeroPhase);
                    }, 1500);
                }
                if (Phases.CurrentPhase is HeroPhase && Phases.CanEndTurn && Phases.CurrentHero == hero)
                    EndTurn();
                else
                    PlayUntilAHeroTurn();
            }
        }

        /// <summary>The tiles the party has explored in this quest.</summary>
        protected static int Explored()
        {
            IProgressionModule progression = GameEngine.Module<IProgressionModule>();
            return progression.HeroesProgression.GetSelectedHeroId().Sum(hero =>
                progression.CurrentQuestProgression.GetCounterValue(CurrentQuestProgression.ECounterType.ETileExplored, hero));
        }

        private static int Distance(IEntity a, IEntity b)
        {
            SquareId p = SquareOf(a), q = SquareOf(b);
            return System.Math.Max(System.Math.Abs(p.x - q.x), System.Math.Abs(p.y - q.y));
        }

        /// <summary>
        /// The quests' wins at Normal, recorded as the game over phase records them; then the map,
        /// built anew as the results' Back to map builds it, with the node's quest open.
        /// </summary>
        protected void RecordWinsThenTheMap(string node, params string[] quests)
        {
            IQuestProgression progression = GameEngine.Module<IProgressionModule>().QuestProgression;
            foreach (string quest in quests)
                progression.RegisterNewProgression(new QuestId(quest), new QuestProgressionInfo(EDifficulty.Normal, 600f, 1, 3));
            GameEngine.Module<IGameSessionModule>().ReturnToMap();
            WaitUntil(() => GameObject.Find("Map(Clone)/Scroll/Content/Nodes/" + node)?.GetComponent<Button>().interactable == true, 600);
        }

        /// <summary>
        /// From the won quest's chest screen, once its chests are down: the button opens them, then,
        /// once their loot is listed, leads to the results.
        /// </summary>
        protected void OpenTheChestsToTheResults()
        {
            Click("OpenChestScreen(Clone)/Button", 600);
            Click("OpenChestScreen(Clone)/Button", 600);
            WaitFor("Result(Clone)/BackToMap", 600);
        }

        /// <summary>The level-up screens the results' experience brings, each skipped and closed.</summary>
        protected void CloseTheLevelUps()
        {
            WaitFor("LevelUpScreen(Clone)/Panel/Phase1/Skip");
            WaitUntil(() =>
            {
                Answer();
                return GameObject.Find("LevelUpScreen(Clone)") == null;
            }, 1500);
        }

        /// <summary>
        /// A Batiri warrior spawned on the square and set on the current hero, as an explored
        /// tile's spawner brings one.
        /// </summary>
        protected BaseMonster SpawnMonster(SquareId square)
        {
            IEntity monster = null;
            bool spawned = false;
            GameEngine.CoroutineRunner(Phases.SpawnEntity(new EntityId("BatiriWarrior"), square, e => { monster = e; spawned = true; }));
            WaitUntil(() => spawned);
            Phases.AddMonsterToCurrentHero(new System.Collections.Generic.List<IEntity> { monster });
            return (BaseMonster)monster;
        }

        /// <summary>The current hero's first power clicked, then the monster's square; dice seeds the rolls.</summary>
        protected void Strike(IEntity monster, int dice)
        {
            UnityEngine.Random.InitState(dice);
            Click(Hud + "Player/Powers/Slot0");
            ClickSquare(SquareOf(monster));
            WaitUntil(() => !Phases.CanEndTurn);
        }

        /// <summary>The crafting materials in the player's inventory.</summary>
        protected static int CraftingMaterials()
        {
            var inventory = GameEngine.Module<global::Modules.Inventory.IInventoryModule>();
            return new[] { "Metal", "Wood", "Leather", "Gem" }.Sum(id => inventory.GetQuantity(new ItemId(id), inventory.GetPlayerInventoryId()));
        }
    }
}
