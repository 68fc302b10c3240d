using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Actions;
using Modules.Character;
using Modules.GamePhases;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

/// <summary>
/// Drives the turn-order HUD strip: one item per hero, with the monsters each hero activates
/// inserted right after that hero's item.
/// </summary>
public class HeroMonsterQueue : MonoBehaviour
{
    #region private fields

    [SerializeField]
    private GameObject layout;
    [SerializeField]
    private GameObject visualContent;
    [SerializeField]
    private GameObject heroItemPrefab;
    [SerializeField]
    private GameObject monsterItemPrefab;

    [SerializeField]
    private GameObject healingSurgesObj;

    [SerializeField]
    private GameObject cursorObj;

    [SerializeField]
    private bool displayMonstersForAllHeroes;

    private IGamePhasesModule gamePhasesModule;
    private BaseHero currentHero;
    private HeroMonsterQueueItem currentItem;
    private List<HeroMonsterQueueItem> items = new List<HeroMonsterQueueItem>();
    /// <summary>
    /// Per hero, the monster items currently slotted after it; the same items are also in the flat
    /// items list, so both must be updated together.
    /// </summary>
    private Dictionary<BaseHero, List<HeroMonsterQueueItem>> monstersItemsLinkedToHero = new Dictionary<BaseHero, List<HeroMonsterQueueItem>>();
    private int heroCount;

    #endregion private fields

    #region Public Events

    /// <summary>
    /// Initialised to an empty lambda so it can be invoked without a null check even when nobody
    /// subscribes.
    /// </summary>
    public static event Action<HeroMonsterQueueItem> OnCurrentItemChanged = item => { };

    #endregion Public Events

    #region method

    private void Awake()
    {
        gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
        //When the hero positioning phase ends, the Init method is called.
        gamePhasesModule.OnPhaseEnd += Init;

        // Stays hidden until hero positioning ends and Init turns it on.
        healingSurgesObj.SetActive(false);
    }

    /// <summary>
    /// Subscribes once to phase end and unhooks itself after the HeroPositioningPhase, so the turn
    /// and monster handlers are attached exactly once and the items are built only then.
    /// </summary>
    private void Init(IPhase phase)
    {
        if (phase is HeroPositioningPhase)
        {
            gamePhasesModule.OnPhaseEnd -= Init;
            gamePhasesModule.OnPhaseStart += OnTurnBegin;
            gamePhasesModule.OnPhaseEnd += OnTurnEnd;

            gamePhasesModule.OnMonsterDefeated += OnMonsterDefeated;
            VilainPhase.OnMonstersListReady += OnMonstersListReady;
            // The same handler listens to both the VilainPhase and GamePhasesModule events, so the
            // monster list is refreshed whichever one fires.
            GamePhasesModule.OnMonstersListReady += OnMonstersListReady;

            healingSurgesObj.SetActive(true);

            InitItems();
        }
    }

    /// <summary>
    /// Replays the appear animation after a re-enable, since the animator trigger would otherwise
    /// leave items in their last state.
    /// </summary>
    private void OnEnable()
    {
        foreach (HeroMonsterQueueItem item in items)
        {
            item.ShowItem();
        }
    }

    private void OnDestroy()
    {
        gamePhasesModule.OnPhaseEnd -= Init;
        gamePhasesModule.OnPhaseStart -= OnTurnBegin;
        gamePhasesModule.OnPhaseEnd -= OnTurnEnd;

        gamePhasesModule.OnMonsterDefeated -= OnMonsterDefeated;
        VilainPhase.OnMonstersListReady -= OnMonstersListReady;
        GamePhasesModule.OnMonstersListReady -= OnMonstersListReady;
    }

    /// <summary>
    /// Only reacts to HeroPhase starts; other phases leave the queue untouched.
    /// </summary>
    private void OnTurnBegin(IPhase phase)
    {
        //Check if this the begining of a hero phase
        if (!(phase is HeroPhase))
        {
            return;
        }

        //Keep the previous hero to ignore in the AddMonstersInQueue methode
        BaseHero previousHeroToIgnore = null;

        //If it's not the first hero, move the old hero to the end
        if (currentHero != null && heroCount > 1)
        {
            // The hero who just played hides and goes to the end of the strip; with a single hero
            // there is nothing to reorder, hence the heroCount > 1 guard.
            HeroMonsterQueueItem item = items.FirstOrDefault(i => i.Entity == currentHero);
            MoveItemToEnd(item);

            // That hero's item is mid-animation, so its monsters are not rebuilt now;
            // QueueItem_OnMoveItemDone re-adds them once it reaches its new place.
            previousHeroToIgnore = currentHero;
        }

        currentHero = gamePhasesModule.CurrentHero;

        //Select the current hero
        SelectCurrentItem(items.FirstOrDefault(i => i.Entity == currentHero));
        // Assumes an item exists for CurrentHero; hero items are created in InitItems from the
        // same Heroes list.
        currentItem.HighlightIcon(true);

        StartCoroutine(AddMonstersInQueue(previousHeroToIgnore));
    }

    private void OnTurnEnd(IPhase phase)
    {
        //Check if this the end of a hero phase
        if (!(phase is HeroPhase))
        {
            return;
        }

        currentItem.HighlightIcon(false);
    }

    #region Monster Turn Management

    /// <summary>
    /// Call the AddMonstersInQueue when the list of monsters if ready
    /// </summary>
    private void OnMonstersListReady()
    {
        StartCoroutine(AddMonstersInQueue());
    }

    /// <summary>
    /// The monster turn is starting 
    /// </summary>
    /// <param name="entity"></param>
    private void OnMonsterTurnStart(IEntity entity)
    {
        (entity as BaseMonster).MonsterTurnStart -= OnMonsterTurnStart;

        Debug.Log($"-- HeroMonsterQueue.OnMonsterTurnStart : {entity.Id} --");

        // Assumes currentHero is a key in the dictionary; a missing key throws instead of reaching
        // the fallback below.
        HeroMonsterQueueItem item = monstersItemsLinkedToHero[currentHero].FirstOrDefault(i => i.Entity == entity);
        if (item != null)
        {
            SelectCurrentItem(item);
        }
        else
        {
            Debug.LogWarning("HeroMonsterQueue.OnMonsterTurnStart : Could not find the item linked to the entity, this should not happen, searching in all items.");
            item = items.FirstOrDefault(i => i.Entity == entity);
            if (item != null)
            {
                SelectCurrentItem(item);
            }
            else
            {
                Debug.Log("HeroMonsterQueue.OnMonsterTurnStart : The monster was not in the items list, there is a bug here...");
            }
        }
    }

    /// <summary>
    /// The monster's turn is over 
    /// </summary>
    /// <param name="entity"></param>
    private void OnMonsterTurnOver(IEntity entity)
    {
        (entity as BaseMonster).MonsterTurnOver -= OnMonsterTurnOver;

        Debug.Log($"-- HeroMonsterQueue.OnMonsterTurnOver : {entity.Id} / Current item entity : {currentItem.Entity.Id} --");

        // A monster normally finishes while it is the selected item, so its own item is removed;
        // the branch below covers any other order.
        if (currentItem.Entity == entity)
        {
            DeleteItem(currentItem);
        }
        else
        {
            Debug.LogWarning("HeroMonsterQueue.OnMonsterTurnOver : Trying to delete an item that is not the current monster, this should not happen.");
            HeroMonsterQueueItem item = monstersItemsLinkedToHero[currentHero].FirstOrDefault(i => i.Entity == entity);
            if (item == null)
            {
                Debug.Log("HeroMonsterQueue.OnMonsterTurnOver : The monster was not in the hero list, search in all items.");
                item = items.FirstOrDefault(i => i.Entity == entity);
            }

            if (item != null)
            {
                DeleteItem(item);
            }
        }
    }

    /// <summary>
    /// When a monster is killed, remove it from the list of items (useful for monsters that have thier original turn after their death)
    /// </summary>
    /// <param name="monster"></param>
    private void OnMonsterDefeated(BaseMonster monster)
    {
        // FindAll collects matches first, because DeleteItem removes from items and that list
        // cannot change while it is being iterated.
        List<HeroMonsterQueueItem> objToRemove = items.FindAll(i => i.Entity == monster);
        foreach (HeroMonsterQueueItem item in objToRemove)
        {
            DeleteItem(item);
        }
    }

    #endregion Monster Turn Management

    #region Item Management

    #region Callbacks

    /// <summary>
    /// Fired when the item appear animation is over
    /// </summary>
    /// <param name="item"></param>
    private void QueueItem_OnMoveItemDone(HeroMonsterQueueItem item)
    {
        // Runs once the hide animation ends: the item jumps to the end of the layout and plays its
        // appear animation again.
        item.transform.SetAsLastSibling();
        item.ShowItem();

        if (displayMonstersForAllHeroes)
        {
            AddMonstersUnderHero(item.Entity as BaseHero);
        }
    }

    /// <summary>
    /// Fired when the item is removed from the queue
    /// </summary>
    /// <param name="item"></param>
    private void QueueItem_OnDeleteItemDone(HeroMonsterQueueItem item)
    {
        item.OnDeleteItem -= QueueItem_OnDeleteItemDone;
        item.OnMoveItem -= QueueItem_OnMoveItemDone;
        // The mover is reparented under visualContent in CreateItem, so destroying the item alone
        // would leave it behind.
        Destroy(item.Mover.gameObject);
        Destroy(item.gameObject);
    }

    #endregion Callbacks

    /// <summary>
    /// Init all the item necessary in the queue, by creating the Hero items linked to the heroes selected
    /// </summary>
    private void InitItems()
    {
        //Clear the list
        ClearItems();

        //Select all heroes in the game
        ReadOnlyCollection<BaseHero> heroes = GameEngine.Module<IGamePhasesModule>().Heroes;
        heroCount = heroes.Count;

        foreach (BaseHero hero in heroes)
        {
            StartCoroutine(CreateItem(hero));

            // Every hero needs a key here before any monster is linked to it, since later lookups
            // index the dictionary directly.
            monstersItemsLinkedToHero.Add(hero, new List<HeroMonsterQueueItem>());
        }
    }

    /// <summary>
    /// Mark the given queue item as currently playing
    /// </summary>
    /// <param name="item"></param>
    private void SelectCurrentItem(HeroMonsterQueueItem item)
    {
        currentItem = item;
        // Raised on every selection change, including monster turns, not only hero turns.
        OnCurrentItemChanged(currentItem);
    }

    /// <summary>
    /// Add all monsters in the queue just under their corresponding hero, ignoring the given hero
    /// </summary>
    /// <param name="heroToIgnore"></param>
    /// <returns></returns>
    private IEnumerator AddMonstersInQueue(BaseHero heroToIgnore = null)
    {
        ReadOnlyCollection<BaseHero> selectedHeroes = GameEngine.Module<IGamePhasesModule>().Heroes;

        foreach (BaseHero hero in selectedHeroes)
        {
            // Paranoid check, you never know...
            if (hero == heroToIgnore)
            {
                continue;
            }

            if (displayMonstersForAllHeroes)
            {
                AddMonstersUnderHero(hero);
            }
            // Add to queu only the monster of the current hero
            else if (hero == currentHero)
            {
                AddMonstersUnderHero(hero);
            }

            // Waits a frame per hero so the items created by CreateItem in the previous pass are
            // in place before sibling indexes are read.
            yield return null;
        }
    }

    /// <summary>
    /// Add all monsters of an entity in the queue just under the given hero
    /// </summary>
    /// <param name="hero"></param>
    private void AddMonstersUnderHero(BaseHero hero)
    {
        //Flow :
        //This method will add only new monsters in the queues without deleting all of them.
        //To do that, it use the modular architecture to loop the activation of monsters.
        //For each phases, it create a stock of monsters then it loop to a module to retrieve all needed monsters to activate.
        //It gets all behaviours of type ActivateMonstersTurn and ask the one crafted for the game turn state what monsters should be activate.
        //To use the modular system it forward a hero which is then used by each method inside the module to retrieve the monsters.
        //The monsters activated are then added into the stock made at the start of the system.
        //When the modules are done, it create a list of items with the back up of all linked monsters to the hero and it compare the list from the stock.
        //The monsters to remove or add are then called for removed or added to the queue.

        HeroMonsterQueueItem heroItem = items.FirstOrDefault(i => i.Entity == hero);

        //Insert at the good place in the layout
        int heroSiblingIndex = heroItem.gameObject.transform.GetSiblingIndex();

        // Order matters: bosses, then the monsters their ActivateMonstersTurn behaviours pick,
        // then the villain phase monsters for this hero; that order sets the slots after the hero.
        List<IEntity> monstersToAdd = new List<IEntity>();

        List<IEntity> villainBosses = gamePhasesModule.Bosses.ToList();

        monstersToAdd.AddRange(new List<IEntity>(villainBosses));

        //Add new monsters
        foreach (BaseVillain villain in villainBosses)
        {
            var activateMonstersTurnBehaviours = villain.GetAllBehavioursOfType<ActivateMonstersTurn>();

            foreach (ActivateMonstersTurn activateMonsterTurn in activateMonstersTurnBehaviours)
            {
                monstersToAdd.AddRange(new List<IEntity>(activateMonsterTurn.GetMonstersToActivate(villain)));
            }
        }

        //Add new monsters
        monstersToAdd.AddRange(new List<IEntity>(gamePhasesModule.GetMonstersOfVillainPhase(hero)));

        //Doing a copy to have a stable count number through the loop
        List<BaseMonster> monsters = monstersItemsLinkedToHero[hero].Select(i => i.Entity as BaseMonster).ToList();

        foreach (BaseMonster m in monstersToAdd)
        {
            // The index goes up even for monsters already shown, so each new item goes to the slot
            // that matches its position in monstersToAdd, e.g. hero at 2 gives slots 3, 4, 5.
            heroSiblingIndex++;

            if (monsters.Contains(m))
            {
                // Whatever stays in this list after the loop is shown but no longer activated, and
                // gets deleted below.
                monsters.Remove(m);
                continue;
            }

            //Init the hero monster item
            m.MonsterTurnStart += OnMonsterTurnStart;
            m.MonsterTurnOver += OnMonsterTurnOver;
            StartCoroutine(CreateItem(m, hero, heroSiblingIndex));
        }

        //Remove monsters that are not in the list to activate
        foreach (BaseMonster toRemove in monsters)
        {
            HeroMonsterQueueItem item = monstersItemsLinkedToHero[hero].FirstOrDefault(i => i.Entity == toRemove);
            if (item != null)
            {
                DeleteItem(item);
            }
        }
    }

    /// <summary>
    /// Create a HeroMonsterQueueItem  and link it to the correct hero
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="heroLinked"></param>
    /// <param name="siblingIndex"></param>
    /// <returns></returns>
    private IEnumerator CreateItem(IEntity entity, BaseHero heroLinked = null, int siblingIndex = -1)
    {
        GameObject itemObj;

        if (entity.Type == EEntityType.Hero)
        {
            itemObj = Instantiate(heroItemPrefab);
        }
        else
        {
            itemObj = Instantiate(monsterItemPrefab);
        }

        //Parent of HeroMonsterQueueItem : LayoutGroup
        itemObj.transform.SetParent(layout.transform);
        itemObj.transform.localScale = Vector3.one;
        itemObj.transform.localPosition = Vector3.zero;

        //Init the hero monster item
        HeroMonsterQueueItem queueItem = itemObj.GetComponent<HeroMonsterQueueItem>();
        // Items start with the inactive icon; OnTurnBegin switches the current hero to the active
        // one.
        queueItem.InitItem(entity, false);

        //Register item callbacks
        queueItem.OnDeleteItem += QueueItem_OnDeleteItemDone;
        queueItem.OnMoveItem += QueueItem_OnMoveItemDone;

        //Register the item to the list
        items.Add(queueItem);

        // If the monster is linked to a hero, register it to the dictionnary.
        if (heroLinked != null)
        {
            monstersItemsLinkedToHero[heroLinked].Add(queueItem);
        }

        // Waits one frame before reparenting the mover and setting the sibling index, so the item
        // has gone through a frame inside the layout.
        yield return null;

        //reparent the mover
        queueItem.Mover.transform.SetParent(visualContent.transform);

        //Launch animation
        queueItem.ShowItem();

        //Put the item on the specified place
        if (siblingIndex >= 0)
        {
            itemObj.transform.SetSiblingIndex(siblingIndex);
        }
        else
        {
            // A negative siblingIndex, the default for hero items, means append to the end.
            itemObj.transform.SetAsLastSibling();
        }
    }

    private void DeleteItem(HeroMonsterQueueItem item)
    {
        if (item != null)
        {
            //Unregister to monster turn events
            if (item.Entity is BaseMonster)
            {
                // Unhooks turn events so a removed monster can no longer select or delete an item.
                BaseMonster monster = (BaseMonster)item.Entity;
                monster.MonsterTurnStart -= OnMonsterTurnStart;
                monster.MonsterTurnOver -= OnMonsterTurnOver;
            }

            Debug.Log($"item : {item.name}");
            Debug.Log($"item.Entity.Id : {item.Entity.Id}");

            //Remove the item from the general list
            items.Remove(item);

            //Remove the item from the hero/monster dictionary
            foreach (List<HeroMonsterQueueItem> monsters in monstersItemsLinkedToHero.Values)
            {
                // A monster item can be linked under any hero, so every hero's list is searched.
                if (monsters.Contains(item))
                {
                    monsters.Remove(item);
                }
            }

            // Only starts the hide animation; the GameObject is destroyed later in
            // QueueItem_OnDeleteItemDone.
            item.DeleteItem();
        }
    }

    private void MoveItemToEnd(HeroMonsterQueueItem item)
    {
        item.MoveItemToEnd();
    }

    #endregion Item Management

    private void ClearItems()
    {
        //Clear the sprite linked to the visual content
        foreach (Transform child in layout.transform)
        {
            // The healing surge and cursor objects share the layout and must survive the clear.
            if(child != null && child.gameObject != healingSurgesObj && child.gameObject != cursorObj)
                Destroy(child.gameObject);
        }

        foreach (Transform child in visualContent.transform)
        {
            if (child != null && child.gameObject != healingSurgesObj && child.gameObject != cursorObj)
                Destroy(child.gameObject);
        }

        monstersItemsLinkedToHero.Clear();
        items.Clear();
    }

    #endregion method
}
