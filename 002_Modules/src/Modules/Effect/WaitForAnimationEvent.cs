/*
 * An effect that pauses until one of three things happens: the source or target character reports
 * the named animation event in its AnimationsTriggered list, the character dies, or about five
 * seconds of scaled game time pass.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Interface;
using Modules.Character;
using UnityEngine;

namespace Modules.Effect
{
    public class WaitForAnimationEvent : BaseEffect
    {
        /// <summary>
        /// Every instance shares this value, and it is reset to 0 after each wait. A match consumes
        /// the queued entries only once the value drops to 0 or below.
        /// </summary>
        public static int waitFor = 0;
        [SerializeField] 
        protected string animationEvent;
        [SerializeField] 
        protected EBaseEffectTarget entity;

        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {

            float waitingTime = 0;
            bool triggerReceived = false;

            // A character that is not a BaseCharacter becomes null here, and the loop condition
            // then throws.
            BaseCharacter character = entity == EBaseEffectTarget.Source
                                          ? args.Source as BaseCharacter
                                          : args.Target as BaseCharacter;

            while (!triggerReceived && !character.IsDead())
            {
                int nodeIndex = character.AnimationsTriggered.IndexOf(animationEvent);

                if (character.AnimationsTriggered.Count > 0 && nodeIndex != -1)
                {
                    triggerReceived = true;
                    waitFor -= 1;
                    
                    if (waitFor <= 0)
                    {
                        // Removes every entry up to and including the match. With [A, Hit, B] and
                        // animationEvent Hit, only [B] remains.
                        character.AnimationsTriggered.RemoveRange(0, nodeIndex + 1);
                    }
                }

                //timeout
                waitingTime += Time.deltaTime;

                if (waitingTime > 5)
                {
                    break;
                }
                
                yield return null; // Attendre que l'événement soit déclenché.
            }
            
            waitFor = 0;
            triggerReceived = false;
            waitingTime = 0;

            yield return null;
        }
    }
}
