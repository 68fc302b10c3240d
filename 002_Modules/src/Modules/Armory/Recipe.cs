using System.Collections.Generic;
using UnityEngine;

namespace Modules.Armory
{
    /// <summary>
    /// The crafting materials spent to craft one equipment item; the gold comes from the
    /// CraftingConfig.
    /// </summary>
    [System.Serializable]
    public class Recipe
    {
        [SerializeField] private List<RecipeRequirement> requirements = new List<RecipeRequirement>();

        public List<RecipeRequirement> Requirements { get { return requirements; } }
    }
}
