/*
 * Creates and tracks tinted overlay objects that mark sets of board squares. HighlightZone
 * instantiates a prefab, hands its GridZoneHighlight the squares so it builds its own mesh,
 * records the zone in highlightedZones and tints its renderer. RemoveHighlightedZone takes a zone
 * back out of that list and destroys its GameObject. A zone exists and stays tracked only between
 * these two calls.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;

public class GridManager
{
	#region Attributes

	public int width = 10; //x
	public int height = 10; //y

	public GameObject moveRangeHightlight;

	public Color potentiallyAccessibleTilesColor;

	public Color accessibleTilesColor1;
	public Color accessibleTilesColor2;
	public Color pathColor1;
	public Color pathColor2;
	public Color attackLimitPatternColor;

	public Color attackableTileColor1;
	public Color attackableTileColor2;
	public Color healableTileColor1;
	public Color healableTileColor2;

	public Color spellAreaTileColor;
	public Color spellAreaEmptyTileColor;

	private const int tileSize = 1;

	public float gridElementHeight;

	private const float cameraLimit = 1.5f;

	private MeshFilter meshFilter;
	private MeshCollider meshCollider;

	private List<GridZoneHighlight> highlightedZones = new List<GridZoneHighlight>();

	private List<Vector2> listClearArea = new List<Vector2>();

	private GridZoneHighlight movementInfoHighlight;
	private GridZoneHighlight attackInfoHighlight;

	public static GridManager Instance;

	#endregion

	#region Properties

	public int TileSize
	{
		get { return tileSize; }
	}

	public List<Vector2> ListClearArea
	{
		get { return listClearArea; }
	}

    #endregion

    #region Methods
    #region HighlightZone

    /// <summary>
    /// The array and set overloads copy the squares into a new list and defer to the list overload.
    /// With the set overload each square arrives once.
    /// </summary>
    public GridZoneHighlight HighlightZone(SquareId[] toHighlight, GameObject gridHighlight, Color color)
	{
		return HighlightZone(new List<SquareId>(toHighlight), gridHighlight, color);
	}

	public GridZoneHighlight HighlightZone(HashSet<SquareId> toHighlight, GameObject gridHighlight, Color color)
	{
		return HighlightZone(new List<SquareId>(toHighlight), gridHighlight, color);
	}

	public GridZoneHighlight HighlightZone(List<SquareId> toHighlight, GameObject gridHighlight, Color color)
	{
		// The prefab must carry a GridZoneHighlight on its root, or GetComponent returns null and
		// the following lines fail.
		GridZoneHighlight zone = Object.Instantiate(gridHighlight).GetComponent<GridZoneHighlight>();
		Vector3 pos = Vector3.zero;
		// The zone sits at the world origin, because its mesh vertices are already in board world
		// coordinates at y 0. The 0.01 lift keeps the overlay just above a surface at y 0.
		pos.y += 0.01f;
		zone.transform.position = pos;

		// The mesh is built during this call, so the zone is complete before it is tracked and
		// tinted.
		zone.SetTilesToHighlight(toHighlight);

		highlightedZones.Add(zone);

		//Apply the colors
		MaterialPropertyBlock props = new MaterialPropertyBlock();
		Renderer renderer = zone.GetComponentInChildren<Renderer>();

		// A property block overrides _Color on this renderer only. Zones made from the same prefab
		// can therefore carry different colors without separate material assets. Only the first
		// Renderer found among the zone's children is tinted.
		renderer.GetPropertyBlock(props);
		props.SetColor("_Color", color);
		renderer.SetPropertyBlock(props);

		return zone;
	}

	#endregion

    public void RemoveHighlightedZone(GridZoneHighlight zone)
    {
        if (zone != null)
        {
            // A null zone, or one not in the list (including one already removed), is left alone
            // and not destroyed.
            var index = highlightedZones.IndexOf(zone);

            if (index != -1)
            {
                highlightedZones.RemoveAt(index);
                // Every zone after the removed one has its position set to Vector3.zero, which
                // drops the 0.01 lift that HighlightZone gave it.
                for (var i = index; i < highlightedZones.Count; i++)
                {
                    var pos = Vector3.zero;
                    if (highlightedZones[i] != null)
                    {
                        highlightedZones[i].transform.position = pos;
                    }
                }
                Object.Destroy(zone.gameObject);
            }
        }
    }

    #endregion
}
