/*
 * Contract for a rule in a weighted draw, tied to one element id of a type constrained to Id<T>.
 * The rule gives a starting percentage and says whether it is active from the total draw count and
 * this element's draw count. It also gives a percentage modifier for a given draw.
 */
using Core.DataTypes;

namespace Util.Weight
{
    public interface IDrawRule<T> where T : Id<T>
    {
        T Id { get; }
        float InitialPercent { get; }
        bool IsRuleActive(int weightSystemDrawCount, int thisElementDrawnCount);
        float GetPercentModifierOnDraw(T draw);
    }
}
