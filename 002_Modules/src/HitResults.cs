/*
 * Collects the dice roll results of one attack against one target entity; the constructor starts
 * with an empty list so AddResult can append at once.
 */
using System.Collections.Generic;
using Core.Interface;

public class HitResults
{
    private List<DiceRoller.DiceRollResult> results;
    private IEntity target;

    public HitResults()
    {
        Results = new List<DiceRoller.DiceRollResult>();
    }

    public IEntity Target { get { return target; } set { target = value; } }
    public List<DiceRoller.DiceRollResult> Results { get { return results; } set { results = value; } }

    public void AddResult(DiceRoller.DiceRollResult result)
    {
        Results.Add(result);
    }
}
