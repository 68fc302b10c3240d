/*
 * Internal contract for drawing ids of type T by weight. It is set up with weight data and
 * optional rules, which default to null. Draws use rules unless told otherwise and may force a
 * result. Entries are added or removed, rules added, entries counted, and the system cloned into a
 * WeightSystem.
 */
using System.Collections.Generic;
using Core.DataTypes;

namespace Util.Weight
{
    interface IWeightSystem<T> where T : Id<T>
    {
        void Init(WeightSystem<T>.WeightData[] elementsToDraw, List<IDrawRule<T>> rules = null);
        /// <summary>
        /// useRules defaults to true and forceDraw to null, so a bare call draws with rules and no
        /// forced result.
        /// </summary>
        T DrawElement(bool useRules = true, T forceDraw = null);
        void RemoveEntry(T id);
        void AddEntry(T id, float weight);
        void AddRules(List<IDrawRule<T>> rules);
        int GetEntryCount();
        WeightSystem<T> Clone();
    }
}
