/*
 * Stores inspector-assigned prefabs, materials, colors and a move limit for the game phases as a
 * Unity asset, mostly exposed through getter-only properties.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class GamePhasesModuleConfig : ScriptableObject
{
    [SerializeField]
    private GameObject squareSelectorPrefab;
    public GameObject SquareSelectorPrefab
    {
        get
        {
            return squareSelectorPrefab;
        }
    }

    [SerializeField]
    private GameObject pathDebugPrefab;
    public GameObject PathDebug
    {
        get
        {
            return pathDebugPrefab;
        }
    }
    [SerializeField]
    private Material validPathMat;
    public Material ValidPathMaterial
    {
        get
        {
            return validPathMat;
        }
    }
    [SerializeField]
    private GameObject validPathPrefab;
    public GameObject ValidPathPrefab
    {
        get
        {
            return validPathPrefab;
        }
    }

    /// <summary>
    /// Returned exactly as serialized, with no range check, so zero or negative values reach
    /// callers unchanged.
    /// </summary>
    [SerializeField]
    private int maxMoveActionSpentPerInstance;
    public int MaxMoveActionSpentPerInstance
    {
        get
        {
            return maxMoveActionSpentPerInstance;
        }
    }

    [SerializeField]
    private List<Material> moveSquareMaterial;
    /// <summary>
    /// Each read wraps the serialized list in a new read-only view, so callers cannot add or remove
    /// entries.
    /// </summary>
    public ReadOnlyCollection<Material> MoveSquareMaterial
    {
        get
        {
            return moveSquareMaterial.AsReadOnly();
        }
    }

    /// <summary>
    /// Nothing here ties this list's length to the material list above.
    /// </summary>
    [SerializeField]
    private List<Color> moveHighlightColor;
    public ReadOnlyCollection<Color> MoveHighlightColor {
        get
        {
            return moveHighlightColor.AsReadOnly();
        }
    }

    /// <summary>
    /// Unlike the other values, this is a public field that any code can reassign.
    /// </summary>
    public GameObject moveHighlight;


}
