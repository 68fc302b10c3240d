/*
 * Rolls the source's dice and, when the roll reaches the threshold, adds a configured quantity of
 * healing surges through the game phases module; listeners are told the roll and its outcome
 * first.
 */
namespace Modules.Effect
{
    using Core.Interface;
    using System.Collections;
    using UnityEngine;

    public class ModifyHealingSurgeQuantityEffect : BaseEffect
    {
        public delegate void ModifyHealingSurgeQuantityEffectRollEvent(int roll, bool success);
        /// <summary>
        /// Static, so one subscriber list serves every instance; it is raised before the quantity
        /// changes.
        /// </summary>
        public static ModifyHealingSurgeQuantityEffectRollEvent OnModifyHealingSurgeQuantityEffectRoll;

        [SerializeField]
        private int quantity;

        [Range(0, 20)]
        [SerializeField]
        private int rollTreshold;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            var playerModule = GameEngine.Module<IGamePhasesModule>();

            var roll = args.Source.Dice.Roll();

            if(OnModifyHealingSurgeQuantityEffectRoll != null)
            {
                OnModifyHealingSurgeQuantityEffectRoll(roll, (roll >= this.rollTreshold));
            }

            // With a threshold of 12, a roll of 12 succeeds and 11 fails; a threshold of 0 lets
            // any nonnegative roll pass.
            if (roll >= this.rollTreshold)
            {
                playerModule.AddHealingSurgeQuantity(quantity);
            }

            yield break;
        }
    }
}
