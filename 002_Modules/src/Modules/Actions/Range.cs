/*
 * Serializable pair of a distance unit and an amount, defaulting to one, exposed read-only.
 */
using Modules.Board;
using UnityEngine;

namespace Modules.Actions
{
    [System.Serializable]
    public class Range
    {
        [SerializeField] private EDistanceUnit unit;

        [SerializeField] private int amount = 1;

        public int Amount => amount;

        public EDistanceUnit Unit => unit;
    }
}
