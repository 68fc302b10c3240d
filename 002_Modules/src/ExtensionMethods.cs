/*
 * Extension helpers cover Unity transform lookup, bit-flag tests on several enums, opposite
 * compass directions, target-validation lists and pathfinding ranges. The validation overloads
 * build on each other: the entity-list Validate asks the game phases module for each entity's side
 * relative to a reference team, then runs the per-entity Validate, which requires every validation
 * to pass.
 */
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using UnityEngine;

public static class ExtensionMethods
{

    /// <summary>
    /// Searches inactive objects too, and the root transform itself, returning the first name match
    /// in component order or null if none.
    /// </summary>
    public static Transform GetChildrenInHierarchy(this Transform trans, string childName)
    {
        Transform[] children = trans.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i].name == childName)
            {
                return children[i];
            }
        }

        return null;
    }

    public static bool HasFlag(this Core.Enum.EEntitySide op, Core.Enum.EEntitySide checkflag)
    {
        // Masking with checkflag means a zero checkflag always passes; for example op 0b0110 and
        // checkflag 0b0100 give 0b0100, so true.
        return (op & checkflag) == checkflag;
    }

    /// <summary>
    /// Every listed flag must be fully set; an empty array returns true.
    /// </summary>
    public static bool HasAllFlags(this Core.Enum.EEntitySide op, params Core.Enum.EEntitySide[] checkflags)
    {
        foreach (EEntitySide checkflag in checkflags)
        {
            if ((op & checkflag) != checkflag)
            {
                return false;
            }
        }

        return true;
    }

    public static bool Has(this Core.Enum.EDifficulty op, Core.Enum.EDifficulty checkflag)
    {
        return (op & checkflag) == checkflag;
    }

    public static bool Has(this Core.Enum.EMonsterSubType op, Core.Enum.EMonsterSubType checkflag)
    {
        return (op & checkflag) == checkflag;
    }

    public static EDirection Opposite(this EDirection start)
    {
        switch (start)
        {
            case EDirection.Top:
                return EDirection.Bottom;
            case EDirection.TopRight:
                return EDirection.BottomLeft;
            case EDirection.Right:
                return EDirection.Left;
            case EDirection.BottomRight:
                return EDirection.TopLeft;
            case EDirection.Bottom:
                return EDirection.Top;
            case EDirection.BottomLeft:
                return EDirection.TopRight;
            case EDirection.Left:
                return EDirection.Right;
            case EDirection.TopLeft:
                return EDirection.BottomRight;
            // Values outside the eight named directions fall back to Top.
            default:
                return EDirection.Top;
        }
    }

    public static bool Validate(this IList<TargetValidation> validations, IEntity entity, EEntitySide alignement)
    {
        // All over an empty list is true, so no validations accepts any entity.
        return validations.All(targetValidation => targetValidation.IsValid(alignement, entity));
    }

    public static bool ValidateAny(this IList<TargetValidation> validations, IEntity entity, EEntitySide alignement)
    {
        // Any over an empty list is false, the opposite of Validate.
        return validations.Any(targetValidation => targetValidation.IsValid(alignement, entity));
    }

    public static List<IEntity> Validate(this List<TargetValidation> validations, IList<IEntity> entities, TeamId teamRef = null)
    {
        List<IEntity> findValidTargets = new List<IEntity>(entities.Count);
        IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();

        // Walking backwards means valid targets come out in reverse of the input order.
        for (int i = entities.Count - 1; i >= 0; i--)
        {
            // Without a reference team the side is 0, so no alignment bits are set for the checks.
            EEntitySide side = teamRef != null
                ? gamePhasesModule.GetAlignement(teamRef, entities[i].TeamId)
                : 0;
            if (validations.Validate(entities[i], side))
            {
                findValidTargets.Add(entities[i]);
            }
        }

        return findValidTargets;
    }

    public static bool HasOneValid(this List<TargetValidation> validations, IEntity entity, EEntitySide alignement)
    {
        // Same test as ValidateAny, exposed for List callers.
        return validations.Any(targetValidation => targetValidation.IsValid(alignement, entity));
    }

    public static bool IsZero(this PathfindingRange range)
    {
        // Only a range measured in squares counts as zero; a zero amount in any other unit returns
        // false.
        return range.unit == EDistanceUnit.Square && range.amount == 0;
    }

}
