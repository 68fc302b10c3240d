/*
 * Holds the settings and helpers that pathfinding uses to decide which entities block movement,
 * which can be passed through and which squares should be dodged. TargetValidation is the basic
 * test: it checks one property of an entity (alignment, type, alive status or size).
 * PathfindingFilter groups these tests into block, bypass and dodge lists, and they are combined
 * in IsEntityBlockingSource and ShouldDodge. PathfindingRange, PathfindingTarget and
 * PathfindingTargetArgs carry the arguments and results of a search. PathfindingUtil adds geometry
 * helpers for directions, the squares an entity covers and area-of-effect squares.
 */
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Actions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Modules.Board {
    /// <summary>
    /// Provides a set of methods used for pathfinding algorithms.
    /// </summary>

    [Serializable]
    public class PathfindingFilter {
        /// <summary>
        /// This list of validations is used to determine if a blocker entity can be bypassed by an entity.
        /// Given that this system can be alignement agnostic (when considering allies and enemies), there is an additional check which act as a Whitelist : blockers entities which pass these validations can be bypassed.
        /// </summary>
        public List<TargetValidation> bypassValidation= new List<TargetValidation>();

        /// <summary>
        /// This list of validations is used to determine if an entitiy is to be considered a blocker or not.
        /// </summary>
        public List<TargetValidation> blockValidation = new List<TargetValidation>();
        /// <summary>
        /// Selects the entities on a square that ShouldDodge looks at. While this list is empty,
        /// ShouldDodge returns false for every square, whatever dodgeConfirmation is.
        /// </summary>
        public List<TargetValidation> dodgeValidation = new List<TargetValidation>();
        /// <summary>
        /// Optional final check for ShouldDodge. It receives the matched entities, which may be an
        /// empty collection, and its answer is the result.
        /// </summary>
        public Func<ReadOnlyCollection<IEntity>, bool> dodgeConfirmation;

        /// <summary>
        /// Merge ANDs this flag, so a merged filter allows diagonals only if both source filters
        /// allow them.
        /// </summary>
        public bool useDiagonals = true;

        public PathfindingFilter() {}

        /// <summary>
        /// Builds new lists holding a Clone of each bypass and block validation, so later edits to
        /// the copy's lists don't change this filter. useDiagonals is also copied.
        /// </summary>
        public PathfindingFilter Clone() {
            PathfindingFilter result = new PathfindingFilter();
            foreach (var validation in bypassValidation) {
                result.bypassValidation.Add(validation.Clone());
            }
            foreach (var validation in blockValidation) {
                result.blockValidation.Add(validation.Clone());
            }

            result.useDiagonals = useDiagonals;

            return result;
        }

        /// <summary>
        /// Changes this filter in place. Any validation from the other filter that Equals finds no
        /// match for is appended as the same instance, not a clone.
        /// </summary>
        public void Merge(PathfindingFilter otherFilter) {
            MergeValidationList(bypassValidation, otherFilter.bypassValidation);
            MergeValidationList(blockValidation, otherFilter.blockValidation);

            useDiagonals &= otherFilter.useDiagonals;
        }

        private void MergeValidationList(List<TargetValidation> list1, List<TargetValidation> list2) {
            foreach (TargetValidation validation in list2) {
                TargetValidation existing = list1.Find(v => v.Equals(validation));
                if (existing == null) {
                    list1.Add(validation);
                }
            }
        }

        /// <summary>
        /// Asks the board for the entities on the square that match dodgeValidation. With a
        /// confirmation callback, the callback alone decides, even when nothing matched.
        /// </summary>
        public bool ShouldDodge(SquareId square) {
            if(dodgeValidation.Count > 0) {
                ReadOnlyCollection<IEntity> entities = GameEngine.Module<IBoardModule>().GetEntityOnSquare(square, dodgeValidation);

                // With no confirmation callback, a square counts as a dodge only when matching
                // entities were found on it.
                bool result = dodgeConfirmation != null || entities.Count > 0;
                if (dodgeConfirmation != null) {
                    result &= dodgeConfirmation(entities);
                }
                return result;
            }
            return false;
        }
    }

    [Serializable]
    public class PathfindingRange {
        public EDistanceUnit unit;
        /// <summary>
        /// The constructor always overwrites this default of 1.
        /// </summary>
        public int amount = 1;

        public PathfindingRange(int amount, EDistanceUnit unit = EDistanceUnit.Square) {
            this.amount = amount;
            this.unit = unit;
        }
    }

    /// <summary>
    /// Read-only pairing of an entity with the square it was targeted from.
    /// </summary>
    public class PathfindingTarget {
        private IEntity entity;
        private SquareId targetedFrom;

        public PathfindingTarget(IEntity entity, SquareId targetedFrom) {
            this.entity = entity;
            this.targetedFrom = targetedFrom;
        }

        public IEntity Entity => entity;
        public SquareId TargetedFrom => targetedFrom;
    }

    /// <summary>
    /// Bundles the inputs of a target search. Movement uses moveRange and moveFilter, and targeting
    /// uses targetMaxRange, targetFilter and targetMinRange.
    /// </summary>
    public class PathfindingTargetArgs {
        public IEntity source;
        public SquareId origin;
        public PathfindingRange moveRange;
        public PathfindingFilter moveFilter;
        public PathfindingRange targetMaxRange;
        public PathfindingFilter targetFilter;

        /// <summary>
        /// The filter used when considering targets in range and deciding wether or not you can see them.
        /// </summary>
        public bool useLos = true;

        /// <summary>
        /// Only used when determing the attack range of a pathfinding. 
        /// If this value is greater than 0, you can target yourself and entities adjacent (if a square is contained in the source entity) will be considered targetable.
        /// Default equals 0, but you can attack adjacent squares to a 1x1 entity, as well has hostile units actually.
        /// </summary>
        public PathfindingRange targetMinRange = new PathfindingRange(0, EDistanceUnit.Square);
        /// <summary>
        /// Defaults to an empty list, so a caller that sets no validations passes none on.
        /// </summary>
        public List<TargetValidation> targetValidations = new List<TargetValidation>();
    }

    public class PathfindingUtil {
        /// <summary>
        /// Compares the coordinates in a fixed order and returns on the first match. For example,
        /// previous (2,2) and next (3,3) gives BottomLeft. Equal points fall through to Top.
        /// </summary>
        public static EDirection GetDirection<T>(Vector2Id<T> previous, Vector2Id<T> next) {
            if (previous.x < next.x && previous.y < next.y) {
                return EDirection.BottomLeft;
            }
            if (previous.x == next.x && previous.y < next.y) {
                return EDirection.Bottom;
            }
            if (previous.x > next.x && previous.y < next.y) {
                return EDirection.BottomRight;
            }
            if (previous.x < next.x && previous.y == next.y) {
                return EDirection.Left;
            }
            if (previous.x > next.x && previous.y == next.y) {
                return EDirection.Right;
            }
            if (previous.x < next.x && previous.y > next.y) {
                return EDirection.TopLeft;
            }
            if (previous.x == next.x && previous.y > next.y) {
                return EDirection.Top;
            }
            if (previous.x > next.x && previous.y > next.y) {
                return EDirection.TopRight;
            }
            return EDirection.Top;
        }

        /// <summary>
        /// An entity never blocks itself. Precedence is mustBlock || (side flag &amp;&amp;
        /// !bypass). Example: a blocker whose alignment is in blockerSide and matches a bypass
        /// validation doesn't block, unless a block validation also matches, which always wins.
        /// </summary>
        public static bool IsEntityBlockingSource(IEntity source, IEntity blocker, EEntitySide blockerSide, PathfindingFilter filter) {
            if (source == blocker) return false;
            EEntitySide alignement = GameEngine.Module<IGamePhasesModule>().GetAlignement(source, blocker);
            bool mustBlock = filter.blockValidation.HasOneValid(blocker, alignement);
            bool bypassByAlignement = filter.bypassValidation.HasOneValid(blocker, alignement);
            return mustBlock || ExtensionMethods.HasFlag(blockerSide, alignement) && !bypassByAlignement;
        }

        /// <summary>
        /// Clears the list and refills it so callers can reuse one buffer. The origin is the lowest
        /// corner: Size 2 at (5,5) gives (5,5), (5,6), (6,5), (6,6).
        /// </summary>
        public static void GetEntityOwnedSquares(IEntity source, SquareId origin, List<SquareId> squareList) {
            squareList.Clear();
            for (int x = 0; x < source.Size; x++) {
                for (int y = 0; y < source.Size; y++) {
                    squareList.Add(new SquareId(origin.x + x, origin.y + y));
                }
            }
        }

        public static List<SquareId> GetEntityOwnedSquares(IEntity source, SquareId origin) {
            List<SquareId> squareList = new List<SquareId>(source.Size * source.Size);
            GetEntityOwnedSquares(source, origin, squareList);
            return squareList;
        }

        /// <summary>
        /// Scans a rectangle of (2·Width+1) by (2·Height+1) squares centred on origin and keeps
        /// those with line of sight from origin for source. Width 1 and Height 1 test 9 squares.
        /// The list's starting capacity is only an initial size.
        /// </summary>
        public static List<SquareId> GetSquaresForAreaOfEffect(IEntity source, SquareId origin, AreaOfEffect area) {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            List<SquareId> squareList = new List<SquareId>(area.Width.amount * area.Height.amount);
            for (int x = -area.Width.amount; x <= area.Width.amount; x++) {
                for (int y = -area.Height.amount; y <= area.Height.amount; y++) {
                    SquareId square = new SquareId(x + origin.x, y + origin.y);
                    if (boardModule.HasLineOfSight(origin, square, source)) {
                        squareList.Add(square);
                    }
                }
            }
            return squareList;
        }
    }

    /// <summary>
    /// A single entity test whose meaning depends on validationType. Each constructor sets the type
    /// that matches its argument.
    /// </summary>
    [Serializable]
    public class TargetValidation {
        public enum ETargetValidation { Type, Alignement, AliveStatus, Size }

        /// <summary>
        /// Only the field that matches validationType is read by IsValid, IsEqual and Clone. The
        /// others keep their defaults.
        /// </summary>
        [SerializeField] private ETargetValidation validationType = ETargetValidation.Type;
        [SerializeField] private EEntitySide side = EEntitySide.None;
        [SerializeField] private EEntityType type = EEntityType.None;
        [SerializeField] private bool isAlive = false;
        [SerializeField] private int sizeRequired;

        public TargetValidation(EEntitySide side) {
            this.side = side;
            this.validationType = ETargetValidation.Alignement;
        }

        public TargetValidation(EEntityType type) {
            this.type = type;
            this.validationType = ETargetValidation.Type;
        }

        public TargetValidation(bool isAlive) {
            this.isAlive = isAlive;
            this.validationType = ETargetValidation.AliveStatus;
        }

        public TargetValidation(int sizeRequired) {
            this.sizeRequired = sizeRequired;
            this.validationType = ETargetValidation.Size;
        }

        public ETargetValidation ValidationType => validationType;
        public EEntityType EntityType => type;
        public EEntitySide Side => side;
        public bool IsAlive => isAlive;
        public int SizeRequired => sizeRequired;

        /// <summary>
        /// With no alignment function, the alignment passed on is EEntitySide.None.
        /// </summary>
        public bool IsValid(Func<IEntity, EEntitySide> getAlignement, IEntity toValidate) {
            EEntitySide alignement = getAlignement != null ? getAlignement(toValidate) : EEntitySide.None;
            return IsValid(alignement, toValidate);
        }

        public bool IsValid(EEntitySide alignement, IEntity toValidate) {
            switch (ValidationType) {
                case ETargetValidation.Alignement:
                    return ExtensionMethods.HasFlag(side, alignement);
                case ETargetValidation.Type:
                    return type == toValidate.Type;
                case ETargetValidation.AliveStatus:
                    // True when the entity's dead state differs from isAlive. For example, isAlive
                    // true accepts only living entities.
                    return toValidate.IsDead() == isAlive ? false : true;
                case ETargetValidation.Size:
                    return toValidate.Size == sizeRequired ;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Two validations are equal when they share a type and the one field that type uses.
        /// Different types are never equal.
        /// </summary>
        public bool IsEqual(TargetValidation other) {
            if (other.ValidationType == validationType) {
                switch (ValidationType) {
                    case ETargetValidation.Alignement:
                        return other.Side == side;
                    case ETargetValidation.Type:
                        return other.EntityType == type;
                    case ETargetValidation.AliveStatus:
                        return other.IsAlive == isAlive;
                    case ETargetValidation.Size:
                        return other.SizeRequired == sizeRequired;
                }
            }
            return false;
        }

        /// <summary>
        /// The default branch covers Alignement, so each type is rebuilt through its matching
        /// constructor.
        /// </summary>
        public TargetValidation Clone() {
            switch (validationType) {
                case ETargetValidation.Type:
                    return new TargetValidation(type);
                case ETargetValidation.AliveStatus:
                    return new TargetValidation(isAlive);
                case ETargetValidation.Size:
                    return new TargetValidation(sizeRequired);
                default:
                    return new TargetValidation(side);
            }
        }
    }
}
