/*
 * Moves an entity to a random reachable square on a tile that holds as few matching entities as
 * possible. ComputeMovePath counts matches per tile into validators through AddToValidator. It
 * then scans reachable squares in up to three passes, reading the counts through FindValidator.
 * DoBehaviour runs the base setup before computing and walking the path.
 */
using Core.Interface;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Core.Enum;
using Modules.Board;
using Modules.Behaviours;
using Modules.Actions;
using Core.DataTypes;

public class MoveAwayFromTarget : PerformMove
{
    /// <summary>
    /// One entry per tile; heroCount is the number of matching entities found on that tile,
    /// whatever their type.
    /// </summary>
    class MoveAwayConditionValidator
    {
        public int                                                  heroCount;
        public TileId                                               id;
    }

    /// <summary>
    /// Cleared at the start of each path computation, so tile counts reflect the current board.
    /// </summary>
    private List<MoveAwayConditionValidator> validators = new List<MoveAwayConditionValidator>();

    public override IEnumerator DoBehaviour(IEntity source, List<IEntity> availableTargets, Action onInterrupt)
    {
        yield return base.DoBehaviour(source, availableTargets, onInterrupt);

        if (!source.IsDead())
        {
            var path = ComputeMovePath(source, tValidations);
            yield return MoveOnPath(source, path, onInterrupt);
        }
        yield return null;
    }

    List<SquareId> ComputeMovePath(IEntity source, List<TargetValidationBlock> validations)
    {
        boardModule = GameEngine.Module<IBoardModule>();
        SquareId sourceSquareId = boardModule.GetSquareIdFromEntity(source);
        List<SquareId> path = new List<SquareId>();


        // A non-zero overrideSpeed replaces the entity's own speed for both reachable squares and
        // path length.
        PathfindingRange speed = source.Speed;

        if (!overrideSpeed.IsZero())
        {
            speed = overrideSpeed;
        }

        var targetEntities = new List<SquareId>();
                
        foreach (var validation in validations)
        {
            targetEntities.AddRange(boardModule.GetAllSquaresWithEntity(validation.EntityValidation, source.TeamId));
        }

        var validSquares = new List<SquareId>();
        var step = 0;

        validators.Clear();

        foreach (var targetEntity in targetEntities)
        {
            var tId = boardModule.GetTileIdFromSquare(targetEntity);
            
            AddToValidator(tId);
        }

        // Pass 0 accepts squares on tiles with no matches, and passes 1 and 2 accept tiles with at
        // most 1 or 2 matches. Example: with reachable squares only on tile A (2 matches) and tile
        // B (1 match), pass 0 finds none and pass 1 picks a square on B. After three empty passes
        // the path stays empty and MoveOnPath only sets Idle.
        while (path.Count <= 0 && step < 3)
        { 
            var squares = boardModule.GetAvailableSquaresForMovement(source, sourceSquareId, speed);

            foreach (var sq in squares)
            {
                var tId = boardModule.GetTileIdFromSquare(sq);

                if (step == 0)
                {
                    if (FindValidator(tId) == null) validSquares.Add(sq);
                }
                else
                {
                    var mav = FindValidator(tId);

                    if (mav != null && mav.heroCount <= step) validSquares.Add(sq);
                }
            }

            // One valid square is chosen uniformly; step advances only when a pass found no valid
            // square.
            if (validSquares.Count > 0) path = boardModule.GetLimitedPath(source, sourceSquareId, validSquares[UnityEngine.Random.Range(0, validSquares.Count)], speed, null);
            else step++;
        }

        return path;
    }

    MoveAwayConditionValidator FindValidator(TileId tileId)
    {
        return validators.Find(x=> x.id == tileId);
    }

    /// <summary>
    /// Increments an existing tile's count or adds the tile with a count of 1, so each tile appears
    /// once.
    /// </summary>
    void AddToValidator(TileId tileId)
    {
        var mav = validators.Find(x=> x.id == tileId);

        if (mav != null)
        {
            mav.heroCount++;
            return;
        }

        var newMav = new MoveAwayConditionValidator();
        newMav.heroCount = 1;
        newMav.id = tileId;

        validators.Add(newMav);
    }
}
