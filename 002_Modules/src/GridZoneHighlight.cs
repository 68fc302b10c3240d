/*
 * Builds a flat mesh that outlines a set of board squares by sampling a texture atlas of border
 * pieces. Each square is split into four half-size quadrants, and AddTile emits their geometry
 * through AddCorner. One SetUvs method per quadrant then checks the two side neighbours and the
 * diagonal neighbour through HasNeighborAtPosition, and picks the atlas cell that quadrant
 * samples, so edges, outer corners, inner corners and the interior of the set draw differently.
 * Vertices and UVs are appended to shared lists in the same quadrant order, which keeps each
 * quadrant's six UVs lined up with its six vertices.
 */
using System.Collections.Generic;
using Core.DataTypes;
using UnityEngine;

public class GridZoneHighlight : MonoBehaviour
{
	#region Attributes

	/// <summary>
	/// Receives the built mesh, so it must be assigned in the prefab before SetTilesToHighlight
	/// runs.
	/// </summary>
	public MeshFilter meshFilter;

	/// <summary>
	/// Holds the squares in this zone. As a set, it stores a square given twice only once, and the
	/// neighbour checks test membership here.
	/// </summary>
	private HashSet<SquareId> toHighlight = new HashSet<SquareId>();

	private Vector3 lowestValues;

	private GridManager gridManager;

	private float tileSize;

	private float halfTileSize;

	private Material material;

	#endregion

	#region Properties

	#endregion

	#region Methods

	/// <summary>
	/// Adds the squares to those already held rather than replacing them, then rebuilds the whole
	/// mesh from the combined set. This is the only place halfTileSize is assigned, so a BuildMesh
	/// call made before it produces quads of zero size.
	/// </summary>
	public void SetTilesToHighlight(List<SquareId> tiles)
	{
		halfTileSize = 0.5f;

		for (int i = 0; i < tiles.Count; ++i)
		{
			SquareId tile = tiles[i];
			toHighlight.Add(tile);
		}

		this.BuildMesh();
	}

	/// <summary>
	/// Each square contributes 4 quadrants of 6 unshared vertices. A zone of n squares therefore
	/// has 24n vertices, normals, colors and UVs, and 24n triangle indices. The board module
	/// supplies each square's world position, which becomes the centre of that square's quads.
	/// </summary>
	public void BuildMesh()
	{
		Mesh mesh = new Mesh();

		List<int> triangles = new List<int>();
		List<Color> colors = new List<Color>();

		List<Vector2> uvs = new List<Vector2>();

		List<Vector3> normals = new List<Vector3>();
		List<Vector3> vertices = new List<Vector3>();

        var board = GameEngine.Module<Core.Interface.IBoardModule>();

		foreach (SquareId tile in toHighlight)
		{
			Vector3 pos = board.GetPositionFromSquareId(tile);

			AddTile(tile, pos, vertices, normals, uvs, triangles, colors, mesh);
		}

		mesh.vertices = vertices.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.normals = normals.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.colors = colors.ToArray();

		meshFilter.mesh = mesh;
	}

	/// <summary>
	/// With halfTileSize 0.5 and a square at x 3, z 5, the quadrants start at (2.5, 5), (3, 5),
	/// (2.5, 4.5) and (3, 4.5). These are top-left, top-right, bottom-left and bottom-right,
	/// together covering x 2.5 to 3.5 and z 4.5 to 5.5. The four UV calls below must follow that
	/// same order.
	/// </summary>
	private void AddTile(SquareId tile, Vector3 tileWorldPos, List<Vector3> vertices, List<Vector3> normals,
	  List<Vector2> uvs, List<int> triangles, List<Color> colors, Mesh mesh)
	{
		AddCorner(tileWorldPos.x - halfTileSize, tileWorldPos.z, vertices, normals, uvs, triangles, colors, mesh);
		AddCorner(tileWorldPos.x, tileWorldPos.z, vertices, normals, uvs, triangles, colors, mesh);
		AddCorner(tileWorldPos.x - halfTileSize, tileWorldPos.z - halfTileSize, vertices, normals, uvs, triangles,
		 colors, mesh);
		AddCorner(tileWorldPos.x, tileWorldPos.z - halfTileSize, vertices, normals, uvs, triangles, colors, mesh);
		SetUvsTopLeft(tile, uvs);
		SetUvsTopRight(tile, uvs);
		SetUvsBottomLeft(tile, uvs);
		SetUvsBottomRight(tile, uvs);
	}

	/// <summary>
	/// Used for an interior quadrant. It samples a small region between 0.01 and 0.1 on both atlas
	/// axes, in AddCorner's six-vertex order.
	/// </summary>
	private void SetFullTileUv(List<Vector2> uvs)
	{
		uvs.Add(new Vector2(0.01f, 0.1f));
		uvs.Add(new Vector2(0.1f, 0.01f));
		uvs.Add(new Vector2(0.01f, 0.01f));

		uvs.Add(new Vector2(0.01f, 0.1f));
		uvs.Add(new Vector2(0.1f, 0.1f));
		uvs.Add(new Vector2(0.1f, 0.01f));
	}

	/// <summary>
	/// Picks the top-left quadrant's cell from the top and left neighbours. Neither neighbour gives
	/// an outer corner, and exactly one gives a straight border. Both present with the diagonal
	/// missing gives an inner corner, and both present with the diagonal present falls through to
	/// the interior UVs. An isolated square, for example, takes the cell from u 0 to 0.25 and v
	/// 0.75 to 1 here.
	/// </summary>
	private void SetUvsTopLeft(SquareId tile, List<Vector2> uvs)
	{
		// Determine if there's neighbouring tiles
		bool hasNeighborInTop = HasNeighborAtPosition(tile, 0, 1);
		bool hasNeighborInLeft = HasNeighborAtPosition(tile, -1, 0);

		bool hasNeighborInTl = HasNeighborAtPosition(tile, -1, 1);

		if (!hasNeighborInTop && !hasNeighborInLeft)
		{
			uvs.Add(new Vector2(0f, 1f));
			uvs.Add(new Vector2(0.25f, 0.75f));
			uvs.Add(new Vector2(0f, 0.75f));

			uvs.Add(new Vector2(0f, 1f));
			uvs.Add(new Vector2(0.25f, 1f));
			uvs.Add(new Vector2(0.25f, 0.75f));
		}
		else if (hasNeighborInTop && !hasNeighborInLeft)
		{
			// A square above but none to the left leaves only the left edge showing in this
			// quadrant.
			SetLeftBorderUvs(uvs);
		}
		else if (!hasNeighborInTop && hasNeighborInLeft)
		{
			SetTopBorderUvs(uvs);
		}
		else if (hasNeighborInTop && hasNeighborInLeft && !hasNeighborInTl)
		{
			uvs.Add(new Vector2(0.75f, 0.75f));
			uvs.Add(new Vector2(1f, 0.5f));
			uvs.Add(new Vector2(0.75f, 0.5f));

			uvs.Add(new Vector2(0.75f, 0.75f));
			uvs.Add(new Vector2(1f, 0.75f));
			uvs.Add(new Vector2(1f, 0.5f));
		}
		else
		{
			SetFullTileUv(uvs);
		}
	}

	/// <summary>
	/// Applies the same four cases as the top-left quadrant, using the bottom and left neighbours
	/// and the bottom-left diagonal.
	/// </summary>
	private void SetUvsBottomLeft(SquareId tile, List<Vector2> uvs)
	{
		// Determine if there's neighbouring tiles
		bool hasNeighborInBottom = HasNeighborAtPosition(tile, 0, -1);
		bool hasNeighborInLeft = HasNeighborAtPosition(tile, -1, 0);

		var hasNeighborInBl = HasNeighborAtPosition(tile, -1, -1);

		if (!hasNeighborInBottom && !hasNeighborInLeft)
		{
			uvs.Add(new Vector2(0f, 0.75f));
			uvs.Add(new Vector2(0.25f, 0.5f));
			uvs.Add(new Vector2(0f, 0.5f));

			uvs.Add(new Vector2(0f, 0.75f));
			uvs.Add(new Vector2(0.25f, 0.75f));
			uvs.Add(new Vector2(0.25f, 0.5f));
		}
		else if (hasNeighborInBottom && !hasNeighborInLeft)
		{
			SetLeftBorderUvs(uvs);
		}
		else if (!hasNeighborInBottom && hasNeighborInLeft)
		{
			SetBottomBorderUvs(uvs);
		}
		else if (hasNeighborInBottom && hasNeighborInLeft && !hasNeighborInBl)
		{
			uvs.Add(new Vector2(0.75f, 1f));
			uvs.Add(new Vector2(1f, 0.75f));
			uvs.Add(new Vector2(0.75f, 0.75f));

			uvs.Add(new Vector2(0.75f, 1f));
			uvs.Add(new Vector2(1f, 1f));
			uvs.Add(new Vector2(1f, 0.75f));
		}
		else
		{
			SetFullTileUv(uvs);
		}
	}

	/// <summary>
	/// Applies the same cases to the top-right quadrant. For two squares side by side, the left one
	/// has a right neighbour but none above, so this quadrant takes SetTopBorderUvs.
	/// </summary>
	private void SetUvsTopRight(SquareId tile, List<Vector2> uvs)
	{
		// Determine if there's neighbouring tiles
		bool hasNeighborInTop = HasNeighborAtPosition(tile, 0, 1);
		bool hasNeighborInRight = HasNeighborAtPosition(tile, 1, 0);

		bool hasNeighborInTr = HasNeighborAtPosition(tile, 1, 1);

		if (!hasNeighborInTop && !hasNeighborInRight)
		{
			uvs.Add(new Vector2(0.25f, 1f));
			uvs.Add(new Vector2(0.5f, 0.75f));
			uvs.Add(new Vector2(0.25f, 0.75f));

			uvs.Add(new Vector2(0.25f, 1f));
			uvs.Add(new Vector2(0.5f, 1f));
			uvs.Add(new Vector2(0.5f, 0.75f));
		}
		else if (hasNeighborInTop && !hasNeighborInRight)
		{
			SetRightBorderUvs(uvs);
		}
		else if (!hasNeighborInTop && hasNeighborInRight)
		{
			SetTopBorderUvs(uvs);
		}
		else if (hasNeighborInTop && hasNeighborInRight && !hasNeighborInTr)
		{
			uvs.Add(new Vector2(0.5f, 0.75f));
			uvs.Add(new Vector2(0.75f, 0.5f));
			uvs.Add(new Vector2(0.5f, 0.5f));

			uvs.Add(new Vector2(0.5f, 0.75f));
			uvs.Add(new Vector2(0.75f, 0.75f));
			uvs.Add(new Vector2(0.75f, 0.5f));
		}
		else
		{
			SetFullTileUv(uvs);
		}
	}

	/// <summary>
	/// Applies the same cases to the bottom-right quadrant, using the bottom and right neighbours
	/// and the bottom-right diagonal.
	/// </summary>
	private void SetUvsBottomRight(SquareId tile, List<Vector2> uvs)
	{
		// Determine if there's neighbouring tiles
		bool hasNeighborInBottom = HasNeighborAtPosition(tile, 0, -1);
		bool hasNeighborInRight = HasNeighborAtPosition(tile, 1, 0);

		bool hasNeighborInBr = HasNeighborAtPosition(tile, 1, -1);

		if (!hasNeighborInBottom && !hasNeighborInRight)
		{
			uvs.Add(new Vector2(0.25f, 0.75f));
			uvs.Add(new Vector2(0.5f, 0.5f));
			uvs.Add(new Vector2(0.25f, 0.5f));

			uvs.Add(new Vector2(0.25f, 0.75f));
			uvs.Add(new Vector2(0.5f, 0.75f));
			uvs.Add(new Vector2(0.5f, 0.5f));
		}
		else if (hasNeighborInBottom && !hasNeighborInRight)
		{
			SetRightBorderUvs(uvs);
		}
		else if (!hasNeighborInBottom && hasNeighborInRight)
		{
			SetBottomBorderUvs(uvs);
		}
		else if (hasNeighborInBottom && hasNeighborInRight && !hasNeighborInBr)
		{
			uvs.Add(new Vector2(0.5f, 1f));
			uvs.Add(new Vector2(0.75f, 0.75f));
			uvs.Add(new Vector2(0.5f, 0.75f));

			uvs.Add(new Vector2(0.5f, 1f));
			uvs.Add(new Vector2(0.75f, 1f));
			uvs.Add(new Vector2(0.75f, 0.75f));
		}
		else
		{
			SetFullTileUv(uvs);
		}
	}

	/// <summary>
	/// Each border helper fills one quarter-size atlas cell, in AddCorner's vertex order. The left
	/// and right borders are shared by the upper and lower quadrants on that side, and the top and
	/// bottom borders by the left and right quadrants.
	/// </summary>
	private void SetTopBorderUvs(List<Vector2> uvs)
	{
		uvs.Add(new Vector2(0.5f, 0.5f));
		uvs.Add(new Vector2(0.75f, 0.25f));
		uvs.Add(new Vector2(0.5f, 0.25f));

		uvs.Add(new Vector2(0.5f, 0.5f));
		uvs.Add(new Vector2(0.75f, 0.5f));
		uvs.Add(new Vector2(0.75f, 0.25f));
	}

	private void SetBottomBorderUvs(List<Vector2> uvs)
	{
		uvs.Add(new Vector2(0f, 0.5f));
		uvs.Add(new Vector2(0.25f, 0.25f));
		uvs.Add(new Vector2(0f, 0.25f));

		uvs.Add(new Vector2(0, 0.5f));
		uvs.Add(new Vector2(0.25f, 0.5f));
		uvs.Add(new Vector2(0.25f, 0.25f));
	}

	private void SetRightBorderUvs(List<Vector2> uvs)
	{
		uvs.Add(new Vector2(0.75f, 0.5f));
		uvs.Add(new Vector2(1f, 0.25f));
		uvs.Add(new Vector2(0.75f, 0.25f));

		uvs.Add(new Vector2(0.75f, 0.5f));
		uvs.Add(new Vector2(1f, 0.5f));
		uvs.Add(new Vector2(1f, 0.25f));
	}

	private void SetLeftBorderUvs(List<Vector2> uvs)
	{
		uvs.Add(new Vector2(0.25f, 0.5f));
		uvs.Add(new Vector2(0.5f, 0.25f));
		uvs.Add(new Vector2(0.25f, 0.25f));

		uvs.Add(new Vector2(0.25f, 0.5f));
		uvs.Add(new Vector2(0.5f, 0.5f));
		uvs.Add(new Vector2(0.5f, 0.25f));
	}

	/// <summary>
	/// Offsets are in square units, and a positive y offset is the top side as the SetUvs methods
	/// use it. A square the board reports as not existing counts as no neighbour, so a zone
	/// touching the board edge gets borders there. Otherwise the result is whether the offset
	/// square is in toHighlight, according to SquareId's equality.
	/// </summary>
	public bool HasNeighborAtPosition(SquareId tile, int xOffset, int yOffset)
	{
	    var board = GameEngine.Module<Core.Interface.IBoardModule>();
		SquareId neighbour = new SquareId(tile.x + xOffset, tile.y + yOffset);

        if (!board.SquareExist(neighbour))
        {
            neighbour = null;
        }
	        
		return neighbour != null && toHighlight.Contains(neighbour);
	}

	/// <summary>
	/// Adds one quadrant as two triangles with six unshared vertices at y 0, upward normals and
	/// white vertex colors with zero alpha. The first triangle runs top-left, bottom-right,
	/// bottom-left and the second top-left, top-right, bottom-right. Both are clockwise seen from
	/// above, so both face up.
	/// </summary>
	private void AddCorner(float bottomLeftX, float bottomLeftZ, List<Vector3> verts, List<Vector3> norms,
	  List<Vector2> uvs, List<int> tris, List<Color> colors, Mesh mesh)
	{
		// The indices are offset by the vertex count before this quadrant, so they point at the
		// six vertices added next.
		int indexCount = verts.Count;

		verts.Add(new Vector3(bottomLeftX, 0, bottomLeftZ + halfTileSize));
		verts.Add(new Vector3(bottomLeftX + halfTileSize, 0, bottomLeftZ));
		verts.Add(new Vector3(bottomLeftX, 0, bottomLeftZ));

		verts.Add(new Vector3(bottomLeftX, 0, bottomLeftZ + halfTileSize));
		verts.Add(new Vector3(bottomLeftX + halfTileSize, 0, bottomLeftZ + halfTileSize));
		verts.Add(new Vector3(bottomLeftX + halfTileSize, 0, bottomLeftZ));

		norms.Add(Vector3.up);
		norms.Add(Vector3.up);
		norms.Add(Vector3.up);

		norms.Add(Vector3.up);
		norms.Add(Vector3.up);
		norms.Add(Vector3.up);

		colors.Add(new Color(1, 1, 1, 0));
		colors.Add(new Color(1, 1, 1, 0));
		colors.Add(new Color(1, 1, 1, 0));

		colors.Add(new Color(1, 1, 1, 0));
		colors.Add(new Color(1, 1, 1, 0));
		colors.Add(new Color(1, 1, 1, 0));

		tris.Add(indexCount);
		tris.Add(indexCount + 1);
		tris.Add(indexCount + 2);

		tris.Add(indexCount + 3);
		tris.Add(indexCount + 4);
		tris.Add(indexCount + 5);
	}

	#endregion
}
