/*
 * Implements a trap variant that, on a failed dodge, switches to its active visual, registers a
 * board tile-difficulty callback and always plays its effects, whatever else occupies the square.
 * DisarmTrap removes that callback before running the base disarm, so the board override lasts
 * from trigger to disarm. The info widget is initialised without any damage figure.
 */
using System.Collections;
using Core.Interface;
using Modules.Board;
using static DiceRoller;
using I2.Loc;
using Modules.Character;

namespace Modules.Traps
{
    public class WarningSpellTrapEntity : ComplexTrapEntity
    {
        public override void DisarmTrap(IEntity source = null, DiceRollResult diceResult = null)
        {
            GameEngine.Module<IBoardModule>().OnTileDifficulty -= ForceTileDifficulty;
            
            base.DisarmTrap(source, diceResult);
        }

        /// <summary>
        /// This override works differently from the base. A dodge shows text and vfx but raises no
        /// OnTrapDodge. There is no alone-on-square check, so OnTrapTrigger always gets the full
        /// effect count and the dice result, and PlayTrapLogic always runs. This method sets
        /// activated and the active visual instead of clearing armed.
        /// </summary>
        protected override IEnumerator TriggerTrap(IEntity triggerEntity, DiceRollResult diceResult = null)
        {
            if (IsDodgeSuccessfull(triggerEntity))
            {
                triggerEntity.ShowFloatingText(ScriptLocalization.Get("InGame/HUD/Combat/DodgeTrap_ID"), FloatingTextItem.FloatingTextType.Dodge);

                if (triggerEntity is IBaseHero hero)
                {
                    hero.PlayTrapDodgeVfx();
                }
                
                yield break;
            }
            
            triggerEntity.ShowFloatingText(ScriptLocalization.Get("InGame/HUD/Combat/Triggered_ID"), FloatingTextItem.FloatingTextType.Trigger);
            
            if (triggerSfxId.IsValid)
                GameEngine.Module<Core.Interface.ISoundModule>().PlaySound(Transform, triggerSfxId);
            if (triggerVfxId.IsValid)
                GameEngine.Module<Core.Interface.IVfxModule>().SpawnVfx(Transform, triggerVfxId);

            trigerrer = triggerEntity;
            
            RemoveTrapInfo();

            activated = true;
            visual.SetActive(false);
            if (activeVisual != null)
            {
                activeVisual.SetActive(true);
            }

            OnTrapTrigger(triggerEntity, this, baseEffects.Count + trapEffects.Count, diceResult);
            
            
            // Subscribed only after a failed dodge and removed in DisarmTrap; until then the board
            // receives true from this callback.
            GameEngine.Module<IBoardModule>().OnTileDifficulty += ForceTileDifficulty;

            yield return PlayTrapLogic(triggerEntity);
        }

        /// <summary>
        /// Skips the damage computation of the base and initialises the widget with no damage
        /// value.
        /// </summary>
        protected override IEnumerator InitTrapInfo(TrapInformation info)
        {
            info.Init();
            yield break;
        }

        private bool ForceTileDifficulty() {
            return true;
        }
    }
}
