/*
 * Places a list of heroes on free hero-spawner squares of the board, one random square for each
 * hero. PlaceHeroesOnTile asks the board module for squares that hold a spawner and keeps the ones
 * SquareIsValidForHeroSpawn accepts. For each hero it then sets the position, runs the board's
 * spawn routine and takes that square out of the pool.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;
using Modules.Board;
using Modules.Character;

public class HeroPositioningUtil {
    public HeroPositioningUtil()
    {
        
    }

    /// <summary>
    /// Each hero waits for its own spawn routine before the next hero is placed. The pool must hold
    /// at least one free square per hero, because an empty list makes the index lookup throw.
    /// </summary>
    public IEnumerator PlaceHeroesOnTile(TileCreated tileCreated, List<BaseHero> heroToPlace, bool isStartingTile)
    {
        IBoardModule boardModule = GameEngine.Module<IBoardModule>();
        TargetValidation validation = new TargetValidation(EEntityType.HeroSpawner);
        List<TargetValidation> validations = new List<TargetValidation> { validation }; 
        List<SquareId> squareIds = boardModule.GetAllSquaresWithEntity(validations, null);
        List<SquareId> finalIds = new List<SquareId>();

        foreach (SquareId squareId in squareIds)
        {
            if (SquareIsValidForHeroSpawn(squareId))
            {
                finalIds.Add(squareId);
            }
        }

        foreach (BaseHero hero in heroToPlace)
        {
            int randomId = Random.Range(0, finalIds.Count - 1);
            SquareId squareId = finalIds[randomId];

            Vector3 pos = boardModule.GetPositionFromSquareId(squareId);
            hero.Position = pos;
            
            yield return GameEngine.CoroutineRunner.Invoke(PlaceHeroOnSquare(hero, squareId));

            // Removing the used square keeps two heroes from landing on the same square.
            finalIds.Remove(squareId);
        }
    }

    /// <summary>
    /// A square qualifies only when it holds a HeroSpawner and no Monster, Hero or Villain; other
    /// entity types are ignored. Example: spawner plus hero gives false, and a spawner alone gives
    /// true.
    /// </summary>
    public static bool SquareIsValidForHeroSpawn(SquareId squareId)
    {
        IBoardModule boardModule = GameEngine.Module<IBoardModule>();
        bool noOtherEntityTypeThanHeroSpawner = true;
        bool hasHeroSpawner = false;
        ReadOnlyCollection<IEntity> entities = boardModule.GetEntityOnSquare(squareId);

        foreach (IEntity entity in entities)
        {
            if (entity.Type == EEntityType.HeroSpawner)
            {
                hasHeroSpawner = true;
            }
            else if((entity.Type == EEntityType.Monster) || (entity.Type == EEntityType.Hero) || (entity.Type == EEntityType.Villain))
            {
                noOtherEntityTypeThanHeroSpawner = false;
                break;

            }
        }

        return noOtherEntityTypeThanHeroSpawner && hasHeroSpawner;
    }

    private IEnumerator PlaceHeroOnSquare(BaseHero hero, SquareId squareId)
    {
        IBoardModule boardModule = GameEngine.Module<IBoardModule>();
        System.Func<IEnumerator> routine = boardModule.SpawnEntityOnSquare(squareId, hero);
        // SpawnEntityOnSquare returns a routine factory; when it is null there is nothing to wait
        // on.
        if (routine != null) yield return routine();
    }
}
