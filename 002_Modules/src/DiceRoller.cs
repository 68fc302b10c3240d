using System;
using System.Linq;
using Core.Enum;
using UnityEngine;

public class DiceRoller
{
    /// <summary>
    /// Holds the unmodified die value together with the hit outcome.
    /// </summary>
    public class DiceRollResult
    {
        public int baseRollValue;
        public EHitResult hitResult;

        public DiceRollResult()
        {
            baseRollValue = 0;
            hitResult = EHitResult.Hit;
        }

        public DiceRollResult(int baseRollValue, EHitResult hitResult)
        {
            this.baseRollValue = baseRollValue;
            this.hitResult = hitResult;
        }
    }

    public delegate int OnDiceRolledEvent(int result, DiceRoller roller);
    public delegate int OnDiceRolledResultEvent(EHitResult result, int resultValue, DiceRoller roller);

    public event OnDiceRolledEvent OnDiceRolled;
    public event OnDiceRolledResultEvent OnDiceRolledResult;

    // Test
    public static bool diceHackActive = false;
    public static EHitResult hackResult = EHitResult.Hit;

    private const int minRoll = 1;
    public static int MinRoll { get { return minRoll; } }
    /// <summary>
    /// Random.Range with ints excludes the maximum, so rolls run from 1 to 20.
    /// </summary>
    private const int maxRoll = 21;
    public static int MaxRoll { get { return maxRoll; } }

    /// <summary>
    /// Get result of an attack die roll by calculating with the armor value of the target
    /// </summary>
    /// <param name="armor"> The armor value the result should beat.</param>
    /// <param name="attackBonus"> Additional modifier of the die roll.</param>
    /// <param name="minCritValue">The minimum value of base roll to result in a critical attack.</param>
    /// <param name="baseDieRoll">The die roll without any modifier, set to 0 to allow roll.</param>
    /// <returns>The final result of the roll</returns>
    public DiceRollResult GetAttackDieRollResult(int armor, int attackBonus, int minCritValue, int baseDieRoll = 0)
    {
        // Zero means no die value was supplied, because rolls are never 0.
        if (baseDieRoll == 0)
        {
            baseDieRoll = Roll(true);
        }

        EHitResult result = EHitResult.Miss;
        // The critical check uses only the raw roll, so bonuses never turn a hit into a critical.
        // Reaching minCritValue always gives a critical, even against high armor.
        if (baseDieRoll >= minCritValue) //Critical Hit
        {
            result = EHitResult.CriticalHit;
        }
        else if (baseDieRoll + attackBonus >= armor)
        {
            result = EHitResult.Hit;
        }

        if (OnDiceRolledResult != null)
        {
            var m = OnDiceRolledResult.GetInvocationList();
			// The first handler that returns a positive number causes a fresh roll, with that
			// number added to the bonus. The recursion continues for as long as handlers keep
			// returning positive values.
			int sum = 0;
            foreach (var method in m)
            {
                sum = (int)method.DynamicInvoke(new object[] { result, baseDieRoll, this });
				if(sum > 0)
				{
					//need to reroll
					return GetAttackDieRollResult(armor, attackBonus + sum, minCritValue, 0);
				}
            }
        }

        // test
        if (diceHackActive)
        {
            Debug.Log(hackResult + " from HACK");
			return new DiceRollResult(baseDieRoll, hackResult);
        }
        else
        {
            Debug.Log(result + " base(" + baseDieRoll + ") + bonus(" + attackBonus + ") VS armor(" + armor + ")");
            return new DiceRollResult(baseDieRoll, result);
        }
    }
    /// <summary>
    /// Roll a die.
    /// </summary>
    /// <param name="allowModification"> Value used to determine if an other class can reroll the dice, set to false to avoid assistance from an outside source.</param>
    /// <returns>The result of the roll.</returns>
    public int Roll(bool allowModification = true)
    {
        int result = UnityEngine.Random.Range(minRoll, maxRoll);
        if (allowModification && OnDiceRolled != null)
        {
            var m = OnDiceRolled.GetInvocationList();
            // Each handler receives the previous handler's value, so modifiers are applied in
            // subscription order.
            result = m.Aggregate(result, (current, method) => (int)method.DynamicInvoke(new object[] { current, this }));
        }
        return result;
    }
}
