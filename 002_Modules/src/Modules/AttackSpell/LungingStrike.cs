/*
 * Hero attack spell that finds its targets by walking the board in straight lines.
 * GetAvailableTargets first walks the eight directions from the hero up to maxRange, collecting
 * monsters that block each line and recording the free squares passed over. It then walks one
 * square in every direction from each recorded square. GetTargetInDirection does every walk and
 * fills the caller's square list as a side effect, which is how the first pass feeds the second.
 */
using System;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AttackSpell;
using Modules.Board;
using Modules.Character;
using Modules.Effect;
using UnityEngine;

namespace Modules.AttackSpell
{
    public class LungingStrike : HeroAttackSpell
    {
        public class Direction
        {
            public int x;
            public int y;

            public Direction(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        public override List<IEntity> GetAvailableTargets(BaseHero hero, List<IEntity> targetInDefaultRange)
        {
            var boardModule = GameEngine.Module<IBoardModule>();
            var currentPosition = hero.Position;
            SquareId heroSquareId = boardModule.GetSquareIdFromEntity(hero);

            var dirs = DirectionList;

            var availableTargets = new List<IEntity>();

            //search entity in the 8 direction
            List<SquareId> noTargetableSquares = new List<SquareId>();
            // First pass: each walk appends the free squares it crosses to noTargetableSquares,
            // and the second pass uses these squares as new origins.
            foreach (var dir in dirs)
            {
                List<IEntity> targetableInDir = GetTargetInDirection(heroSquareId, new Vector2(dir.x, dir.y), maxRange, noTargetableSquares);
                foreach (var target in targetableInDir)
                {
                    // A monster reachable along several lines is listed only once.
                    if (!availableTargets.Contains(target))
                    {
                        availableTargets.Add(target);
                    }
                }
            }

            //search entity in the 8 direction but from the squares that were available for target search at distance 1
            PathfindingRange secondSearchRange = new PathfindingRange(1, EDistanceUnit.Square);
            // Second pass, range one square: a monster next to any free square on a line from the
            // hero, diagonals included, becomes a target. For example, with the hero at (2,2),
            // (3,2) free and a monster at (4,3), the first pass records (3,2) and this pass finds
            // the monster in direction (1,1).
            foreach (var squareId in noTargetableSquares)
            {
                // A fresh list is made for each origin and dropped afterwards, so squares found
                // here never become origins for a further search.
                List<SquareId> stopCasting = new List<SquareId>();
                foreach (var dir in dirs)
                {
                    List<IEntity> targetableInDir = GetTargetInDirection(squareId, new Vector2(dir.x, dir.y), secondSearchRange, stopCasting);
                    foreach (var target in targetableInDir)
                    {
                        if (!availableTargets.Contains(target))
                        {
                            availableTargets.Add(target);
                        }
                    }
                }
            }

            return availableTargets;
        }

        /// <summary>
        /// Builds a new list of the four orthogonal and four diagonal unit offsets on every access,
        /// so a caller may change the list freely.
        /// </summary>
        public static List<Direction> DirectionList
        {
            get
            {
                var dirs = new List<Direction>();
                dirs.Add(new Direction(1, 0));
                dirs.Add(new Direction(1, -1));
                dirs.Add(new Direction(0, -1));
                dirs.Add(new Direction(-1, 0));
                dirs.Add(new Direction(-1, -1));
                dirs.Add(new Direction(-1, 1));
                dirs.Add(new Direction(0, 1));
                dirs.Add(new Direction(1, 1));
                return dirs;
            }
        }

        /// <summary>
        /// Get the first target in the direction starting from squareId but stop if any entity block the aoe
        /// </summary>
        public static List<IEntity> GetTargetInDirection(SquareId squareId, Vector2 direction, PathfindingRange maxRange, List<SquareId> targetableSquareIds)
        {
            var boardModule = GameEngine.Module<IBoardModule>();

            List<IEntity> targets = new List<IEntity>();

            var range = maxRange;
            // Steps outward one square at a time, with range.amount as the step count; the offset
            // is the direction times the step, so direction (1,-1) at step 3 checks (x+3, y-3).
            for (int i = 1; i <= range.amount; i++)
            {
                Vector2 translatedDir = direction * i;
                var squareToCheck = new SquareId(squareId.x + (int)translatedDir.x, squareId.y + (int)translatedDir.y);

                // stop when border
                if (!boardModule.SquareExist(squareToCheck)) { return targets; }

                var entityOnSquare = boardModule.GetEntityOnSquare(squareToCheck);
                // The first entity that occupies the square, or the first trap, ends the walk; an
                // occupying BaseMonster is returned as the target, while any other occupant only
                // blocks. Entities that neither occupy the square nor are traps are passed over.
                foreach (var entity in entityOnSquare)
                {
                    //stop if the entity is occupying the square
                    if (entity.OccupySquare)
                    {
                        if (entity is BaseMonster)
                        {
                            //add monters
                            targets.Add(entity);
                            return targets;
                        }
                        else
                        {
                            return targets;
                        }
                    }
                    //stop if there is a trap
                    else if (entity.Type == EEntityType.Trap)
                    {
                        return targets;
                    }
                }

                //add this square to the list of square that can be used for a second search
                if (!targetableSquareIds.Contains(squareToCheck))
                {
                    targetableSquareIds.Add(squareToCheck);
                }
            }

            return targets;
        }
    }
}
