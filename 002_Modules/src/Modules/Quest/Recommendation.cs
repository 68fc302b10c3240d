/*
 * Component recommending a number of heroes for a difficulty, with a description id.
 */
using Core.Enum;
using UnityEngine;

namespace Modules.Quest
{
    public class Recommendation : MonoBehaviour
    {
        [SerializeField] private EDifficulty difficulty;
        [SerializeField] private int numberOfHeroes;
        
        [SerializeField, LocId] protected string descriptionLocId;

        public int NumberOfHeroes
        {
            get { return numberOfHeroes; }
        }

        public string DescriptionLocId
        {
            // Formats the stored id string itself rather than a translation, replacing {0} with
            // the hero count. For example, with numberOfHeroes 3, "{0} heroes" gives "3 heroes".
            get { return string.Format(descriptionLocId, numberOfHeroes); }
        }

        public EDifficulty Difficulty
        {
            get { return difficulty; }
        }
    }
}
