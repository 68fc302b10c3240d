/*
 * Grid helpers for the board: they build flat quad meshes and marker objects over squares, bucket
 * squares by their angle from an entity's facing, and collect the squares around entities. Every
 * board query here goes through GameEngine.Module<IBoardModule>(), so that module must be
 * available before those methods run. SortSquaresByLos passes each square through GetLosForSquare
 * and orders the squares with one of the two rank tables. DrawGizmos wraps DrawGizmo, which wraps
 * CreateMesh, and the entity-based GetSquaresInAdjacentRange combines
 * GetEntityAdjacentSquaresWithOffset, GetEntityOwnedSquares and CanStayOnSquare.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using UnityEngine;

public class BoardUtil
{
    /// <summary>
    /// Pairs a square with the line-of-sight value GetLosForSquare computed for it, so squares can
    /// be sorted by that value.
    /// </summary>
    public class SquareLos
    {
        public SquareId squareId;
        public ELosDirection los;
    }

    /// <summary>
    /// Rank table for SortSquaresByLos: a lower value sorts earlier, so squares in front of the
    /// target come first and those behind it come last. Every direction value that GetLosForSquare
    /// produces must be a key here, or the lookup throws.
    /// </summary>
    public static readonly Dictionary<ELosDirection, int> ForwardSorting =
        new Dictionary<ELosDirection, int>()
        {
            { ELosDirection.Forward, 0 },
            { ELosDirection.ForwardLeft, 1 },
            { ELosDirection.ForwardRight, 2 },
            { ELosDirection.Left, 3 },
            { ELosDirection.Right, 4 },
            { ELosDirection.BackwardLeft, 5 },
            { ELosDirection.BackwardRight, 6 },
            { ELosDirection.Backward, 7 }
        };

    /// <summary>
    /// Mirror of ForwardSorting: squares behind the target rank first and those in front of it rank
    /// last.
    /// </summary>
    public static readonly Dictionary<ELosDirection, int> BackwardSorting =
        new Dictionary<ELosDirection, int>()
        {
            { ELosDirection.Backward, 0 },
            { ELosDirection.BackwardRight, 1 },
            { ELosDirection.BackwardLeft, 2 },
            { ELosDirection.Right, 3 },
            { ELosDirection.Left, 4 },
            { ELosDirection.ForwardRight, 5 },
            { ELosDirection.ForwardLeft, 6 },
            { ELosDirection.Forward, 7 }
        };

    /// <summary>
    /// Width in degrees of each line-of-sight bucket; GetLosForSquare rounds angles to the nearest
    /// multiple of it.
    /// </summary>
    public static int ANGLE_THRESHOLD = 45;

    /// <summary>
    /// Builds a flat quad centred on the local origin in the XY plane at z = 0.01; width and height
    /// are half-extents, so CreateMesh(0.5f, 0.5f) spans 1 x 1 units. The two triangles 0-1-2 and
    /// 0-2-3 split the quad along the diagonal from vertex 0 to vertex 2.
    /// </summary>
    public static Mesh CreateMesh(float width, float height)
    {
        Mesh m = new Mesh();
        m.name = "ScriptedMesh";

        m.vertices = new Vector3[]
        {
                new Vector3(-width, -height, 0.01f),
                new Vector3(width, -height, 0.01f),
                new Vector3(width, height, 0.01f),
                new Vector3(-width, height, 0.01f)
        };

        m.uv = new Vector2[]
        {
                new Vector2 (0, 0),
                new Vector2 (0, 1),
                new Vector2(1, 1),
                new Vector2 (1, 0)
        };

        m.triangles = new int[]
        {
                0, 1, 2,
                0, 2, 3
        };

        // Normals are derived from the triangles, so the winding above decides which side the quad
        // faces.
        m.RecalculateNormals();
        return m;
    }

    /// <summary>
    /// Measures the unsigned angle between the target's facing and the vector from the square to
    /// the target on the XZ plane, with square.y used as world z, then snaps it to a multiple of
    /// ANGLE_THRESHOLD and casts that number to ELosDirection. The facing is rounded per axis
    /// first, so a forward of (0.7, 0, 0.7) becomes (1, 0, 1). Because Vector3.Angle returns 0 to
    /// 180, squares mirrored across the facing axis get the same value.
    /// </summary>
    public static ELosDirection GetLosForSquare(IEntity target, SquareId square, ELosDirection direction = ELosDirection.Forward)
    {
        Vector3 squareToTarget = new Vector3(target.Position.x - square.x, 0, target.Position.z - square.y);
        float degAngle = Vector3.Angle(new Vector3(Mathf.RoundToInt(target.Transform.forward.x), 0, Mathf.RoundToInt(target.Transform.forward.z)), squareToTarget);
        // Example: an angle of 100 degrees gives 100 / 45 = 2.22, which rounds to 2 and yields 90.
        // Math.Round rounds halves to even, so 112.5 degrees (2.5) also yields 90.
        ELosDirection los = (ELosDirection)((int)Math.Round(degAngle / ANGLE_THRESHOLD) * ANGLE_THRESHOLD);
        return los;
    }
    /// <summary>
    /// Computes each square's value with the default facing argument and orders the squares by the
    /// rank the given table assigns to it, so pass ForwardSorting or BackwardSorting. OrderBy is
    /// stable, so squares of equal rank keep the order of availableSquares, and the ranking runs
    /// only when the result is enumerated.
    /// </summary>
    public static IOrderedEnumerable<SquareLos> SortSquaresByLos(IEntity target, List<SquareId> availableSquares, Dictionary<ELosDirection, int> direction)
    {
        List<SquareLos> squareLos = new List<SquareLos>();
        foreach (SquareId square in availableSquares)
        {
            SquareLos losSquare = new SquareLos();
            losSquare.squareId = square;
            losSquare.los = GetLosForSquare(target, square);

            squareLos.Add(losSquare);
        }
        var orderedSquares = squareLos.OrderBy(entry => direction[entry.los]);
        return orderedSquares;
    }


    /// <summary>
    /// Creates an empty container and parents one DrawGizmo marker per id under it, so destroying
    /// the returned object removes all markers. A supplied mat is handed to every marker, while a
    /// null mat makes each marker create its own Unlit/Color material.
    /// </summary>
    public static GameObject DrawGizmos(Color c, List<SquareId> ids, float yOffset = 1.5f, float scale = 0.475f, Material mat = null)
    {
        GameObject go = new GameObject("GizmosContainer");
        Transform parent = go.transform;
        foreach (SquareId id in ids)
        {
            DrawGizmo(c, id, yOffset, scale, mat).transform.SetParent(parent);
        }
        return go;
    }

    /// <summary>
    /// Places a flat marker named after the id at that square's board position, raised by yOffset,
    /// with shadows off. scale is a half-extent, so the default 0.475 makes a quad 0.95 units
    /// across.
    /// </summary>
    public static GameObject DrawGizmo(Color c, SquareId id, float yOffset = 1.5f, float scale = 0.475f, Material mat = null)
    {
        //Create mesh and gameObject
        Mesh scriptedMesh = BoardUtil.CreateMesh(scale, scale);
        GameObject go = new GameObject(id.ToString(), typeof(MeshRenderer), typeof(MeshFilter));
        go.GetComponent<MeshFilter>().mesh = scriptedMesh;
        if (mat == null)
        {
            mat = new Material(Shader.Find("Unlit/Color"));
        }
        go.GetComponent<MeshRenderer>().material = mat;

        //get tile position
        Vector3 tilePosition = GameEngine.Module<IBoardModule>().GetPositionFromSquareId(id);
        tilePosition.y += yOffset;

        //Set up rendered
        go.transform.position = tilePosition;
        // Turns the XY-plane quad by -90 degrees about X so it lies flat on the board.
        go.transform.rotation = Quaternion.Euler(-90, 0, 0);
        MeshRenderer m = go.GetComponent<MeshRenderer>();
        m.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        m.receiveShadows = false;
        // Reading Renderer.materials gives this renderer its own material copies, so the colour
        // lands on a copy and not on a mat passed in by the caller.
        m.materials[0].color = c;

        return go;
    }
    /// <summary>
    /// Maps a grid direction to Euler angles about Y: Top 0, Right 90, Bottom 180, Left 270; any
    /// other value falls back to zero.
    /// </summary>
    public static Vector3 GetRotationForDirection(EDirection exploreDirection)
    {
        switch (exploreDirection)
        {
            case EDirection.Top:
                return Vector3.zero;
            case EDirection.Right:
                return new Vector3(0, 90, 0);
            case EDirection.Bottom:
                return new Vector3(0, 180, 0);
            case EDirection.Left:
                return new Vector3(0, 270, 0);
            default:
                return Vector3.zero;
        }
    }

    /// <summary>
    /// Asks the board for every target the source can reach with its speed, the given range limits
    /// and validations and its own filters. If target is among them, returns the board's path from
    /// the source's square to that entry's TargetedFrom square; if not, returns an empty list.
    /// </summary>
    public static List<SquareId> ComputeMovePath(IEntity source, IEntity target, List<TargetValidation> validations, PathfindingRange minRange, PathfindingRange maxRange)
    {
        IBoardModule board = GameEngine.Module<IBoardModule>();
        SquareId sourceId = board.GetSquareIdFromEntity(source);

        List<SquareId> movePath = new List<SquareId>();
        PathfindingTarget ptarget = null;
        PathfindingTargetArgs args = new PathfindingTargetArgs()
        {
            moveRange = source.Speed,
            origin = sourceId,
            source = source,
            targetMinRange = minRange,
            targetMaxRange = maxRange,
            targetValidations = validations,
            moveFilter = source.MoveFilter,
            targetFilter = source.RangeFilter
        };

        List<PathfindingTarget> targetsAvailable = board.GetTargets(args, true, true);

        foreach (PathfindingTarget t in targetsAvailable)
        {
            // Only the first entry whose entity equals target is used.
            if (t.Entity.Equals(target))
            {
                ptarget = t;
                break;
            }
        }

        if (ptarget != null)
        {
            movePath = board.GetPath(source, sourceId, ptarget.TargetedFrom, source.MoveFilter);
        }
        return movePath;
    }

    /// <summary>
    /// Returns the Chebyshev distance, so a diagonal step counts as one: from (1, 2) to (4, 3) the
    /// differences are 3 and 1, giving 3.
    /// </summary>
    public static int DistanceBetweenTiles(TileId source, TileId target)
    {
        int xDiff = Math.Abs(target.x - source.x);
        int yDiff = Math.Abs(target.y - source.y);

        return Math.Max(xDiff, yDiff);
    }

    /// <summary>
    /// For every origin square, scans the block from -range.amount to +range.amount on both axes
    /// and keeps only squares that exist on the board. Example: amount 1 around origin (5, 5)
    /// checks (4..6, 4..6), nine squares. A negative amount gives an empty list because the loops
    /// never run.
    /// </summary>
    public static List<SquareId> GetSquaresInAdjacentRange(IEntity source, PathfindingRange range, List<SquareId> origin, bool unoccupiedSquaresOnly = false)
    {
        IBoardModule board = GameEngine.Module<IBoardModule>();
        List<SquareId> squaresInRange = new List<SquareId>();
        int start = -range.amount;
        int end = range.amount;
        foreach (SquareId originSquareId in origin)
        {
            for (int x = start; x <= end; x++)
            {
                for (int y = start; y <= end; y++)
                {
                    SquareId targetSquareId = new SquareId(originSquareId.x + x, originSquareId.y + y);
                    if (!board.SquareExist(targetSquareId))
                    {
                        continue;
                    }

                    // In this mode a square is kept only when no entity other than source that
                    // occupies squares stands on it.
                    if (unoccupiedSquaresOnly)
                    {
                        //List of entities that exist
                        ReadOnlyCollection<IEntity> entityOnSquare = board.GetEntityOnSquare(targetSquareId);
                        bool occupied = false;
                        foreach (IEntity e in entityOnSquare)
                        {
                            if (source != e && e.OccupySquare)
                            {
                                occupied = true;
                                break;
                            }
                        }
                        if (!occupied)
                        {
                            squaresInRange.Add(targetSquareId);
                        }
                    }
                    else if (!origin.Contains(targetSquareId) && !squaresInRange.Contains(targetSquareId))
                    {
                        // Without the occupancy filter, origin squares and squares already
                        // collected are skipped, so the example above yields eight squares.
                        squaresInRange.Add(targetSquareId);
                    }
                }
            }
        }
        return squaresInRange;
    }

    /// <summary>
    /// Gets candidate squares around target sized for source, then, if asked, drops those where
    /// source could not stand. Removal runs from the end, so RemoveAt never shifts an index still
    /// to be visited.
    /// </summary>
    public static List<SquareId> GetSquaresInAdjacentRange(IEntity source, IEntity target, bool unoccupiedSquaresOnly = false)
    {
        List<SquareId> squaresInRange = GetEntityAdjacentSquaresWithOffset(source, target);
        if (unoccupiedSquaresOnly)
        {

            for (int i = squaresInRange.Count - 1; i >= 0; i--)
            {
                if (!CanStayOnSquare(squaresInRange[i], source))
                {
                    squaresInRange.RemoveAt(i);
                }
            }
        }
        return squaresInRange;
    }

    /// <summary>
    /// Grows the target's footprint by source.Size - 1 squares on every side, then walks the ring
    /// one square outside that grown block, capping each coordinate at the target's top-left plus
    /// its size. It keeps only existing squares outside the block, without repeats. For source and
    /// target of size 1 with the target at (3, 3), the block is just (3, 3) and the result is its
    /// eight neighbours.
    /// </summary>
    private static List<SquareId> GetEntityAdjacentSquaresWithOffset(IEntity source, IEntity target)
    {
        List<SquareId> squaresInRange = new List<SquareId>();
        IBoardModule board = GameEngine.Module<IBoardModule>();

        //get offset
        int offset = source.Size - 1;
        //Get the top left square of the target
        SquareId tlId = board.GetSquareIdFromEntity(target);

        //Get the top left square of the offseted squares
        SquareId topLeftSquareWithOffset = new SquareId(tlId.x - offset, tlId.y - offset);

        //Get list of squares occupied with the offset
        List<SquareId> targetOccupiedSquares = GetEntityOwnedSquares(offset * 2 + target.Size, topLeftSquareWithOffset);

        // GetEntityOwnedSquares emits squares with x outer and y inner, so the first entry holds
        // the smallest x and y and the last entry the largest. The grown block must be non-empty,
        // or these indexes throw.
        int minX = targetOccupiedSquares[0].x;
        int maxX = targetOccupiedSquares[targetOccupiedSquares.Count - 1].x;

        int minY = targetOccupiedSquares[0].y;
        int maxY = targetOccupiedSquares[targetOccupiedSquares.Count - 1].y;

        int targetMinX = tlId.x + target.Size;
        int targetMinY = tlId.y + target.Size;

        for (int x = minX - 1; x <= maxX + 1; x++)
        {
            for (int y = minY - 1; y <= maxY + 1; y++)
            {
                SquareId square = new SquareId(Mathf.Min(x, targetMinX), Mathf.Min(y, targetMinY));

                if (!targetOccupiedSquares.Contains(square) && board.SquareExist(square)
                 && !squaresInRange.Contains(square))
                {
                    squaresInRange.Add(square);
                }
            }
        }
        return squaresInRange;
    }

    /// <summary>
    /// Returns all entitySize x entitySize squares starting at origin, in x-major order; a size of
    /// zero or less gives an empty list.
    /// </summary>
    private static List<SquareId> GetEntityOwnedSquares(int entitySize, SquareId origin)
    {
        List<SquareId> squaresOccupied = new List<SquareId>();
        for (int x = 0; x < entitySize; x++)
        {
            for (int y = 0; y < entitySize; y++)
            {
                squaresOccupied.Add(new SquareId(origin.x + x, origin.y + y));
            }
        }
        return squaresOccupied;
    }

    /// <summary>
    /// An entity that does not occupy squares can stand anywhere. Otherwise each square
    /// PathfindingUtil.GetEntityOwnedSquares reports for source placed at square must be free of
    /// other square-occupying entities.
    /// </summary>
    private static bool CanStayOnSquare(SquareId square, IEntity source)
    {
        if (!source.OccupySquare)
        {
            return true;
        }

        IBoardModule board = GameEngine.Module<IBoardModule>();
        List<SquareId> sourceOccupiedSquares = PathfindingUtil.GetEntityOwnedSquares(source, square);
        foreach (SquareId sourceOccupiedSquare in sourceOccupiedSquares)
        {
            ReadOnlyCollection<IEntity> entityOnSquare = board.GetEntityOnSquare(sourceOccupiedSquare);
            if (entityOnSquare.FirstOrDefault(e => e.OccupySquare && e != source) != null)
            {
                return false;
            }
        }
        return true;
    }
}
