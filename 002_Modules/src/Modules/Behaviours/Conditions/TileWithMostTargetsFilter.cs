/*
 * Groups the targets by the tile under their Position, picks the tile holding the most of them,
 * and replaces the list with that tile's targets. Ties between tiles are broken at random. The
 * validators field collects the groups during one call and is cleared before returning. The method
 * always returns true, even for an empty input, which ends as an empty list.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class TileWithMostTargetsFilter : BaseBehaviourCondition
    {
        private IBoardModule boardModule;
        private List<TargetsCountValidator> validators = new List<TargetsCountValidator>();

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            boardModule = GameEngine.Module<IBoardModule>();
            foreach (var target in targets)
            {
                TileId tileId = boardModule.GetTileIdFromPosition(target.Position);
                AddToValidator(tileId, target);
            }

            // max starts at 0, and every group holds at least one target, so the first group
            // always resets the selection. Counts 2, 3, 3 select the second and third groups.
            int max = 0;
            List<TargetsCountValidator> selectedTargets = new List<TargetsCountValidator>();
            
            foreach (TargetsCountValidator validator in validators)
            {
                if (validator.heroCount > max)
                {
                    selectedTargets.Clear();
                    max = validator.heroCount;
                }

                if (validator.heroCount == max)
                {
                    selectedTargets.Add(validator);
                }
            }

            // An empty input has no groups, so a fresh empty validator is used and the list ends
            // empty.
            TargetsCountValidator finalValidator = selectedTargets.Count > 0 ? selectedTargets[Random.Range(0, selectedTargets.Count)] : new TargetsCountValidator();

            targets.Clear();
            targets.AddRange(finalValidator.targets);
            // Cleared here so the next call starts from no groups.
            validators.Clear();
            return true;
        }

        private void AddToValidator(TileId tileId, IEntity target)
        {
            // Linear search for the group whose TileId equals this one; a new group is created on
            // the first target seen on a tile.
            TargetsCountValidator validator = validators.Find(x => x.id == tileId);
            
            if (validator != null)
            {
                validator.targets.Add(target);
                validator.heroCount++;
            }
            else
            {
                TargetsCountValidator newValidator = new TargetsCountValidator { heroCount = 1 };
                newValidator.targets.Add(target);
                newValidator.id = tileId;
                validators.Add(newValidator);
            }
        }

        private class TargetsCountValidator
        {
            /// <summary>
            /// Counts every grouped target whatever its type, so it always equals targets.Count.
            /// </summary>
            public int heroCount;
            public List<IEntity> targets = new List<IEntity>();
            public TileId id;
        }
    }
}
