/*
 * Once the character dies, waits for a named animation event to show up in the character's list of
 * triggered animation events, then shows a fixed narrative and fires the next animator trigger.
 * The wait gives up after about 5 seconds of game time and logs a warning; the narrative and
 * trigger still follow.
 */
using System.Collections;
using Modules.Character;
using Modules.Quest;
using UnityEngine;

[RequireComponent(typeof(BaseCharacter))]
public class ValindraBehaviourWhenKilled : MonoBehaviour
{
    [SerializeField] private string animationEvent;
    [SerializeField] private string nextAnimationTrigger;
    BaseCharacter baseCharacter;

    public void Awake()
    {
        baseCharacter = GetComponent<BaseCharacter>();
        baseCharacter.OnDie += PlayDeathBehaviour;
    }

    private void PlayDeathBehaviour(BaseCharacter character, Core.Interface.IEntity source)
    {
        StartCoroutine(DeathBehaviour());
    }

    private IEnumerator DeathBehaviour()
    {
        yield return WaitForAnimationEvent();
        Narrative narrative = new Narrative("MapScreen/Quest/Main/Narrative_Outro_Victory_06_ID", Core.Enum.ENarrativeTeller.Valindra, true);
        GameEngine.Module<IGamePhasesModule>().ShowNarrative(narrative, 0f);
        baseCharacter.SetAnimatorTrigger(nextAnimationTrigger);
    }

    private static int waitFor = 0;
    private IEnumerator WaitForAnimationEvent()
    {
        float waitingTime = 0f;
        bool triggerReceived = false;
        while (!triggerReceived)
        {
            // Found events are trimmed up to and including the match, so a stale entry cannot
            // satisfy a later wait: with [a, evt, b] and evt wanted, index is 1 and RemoveRange(0,
            // 2) leaves [b].
            var index = baseCharacter.AnimationsTriggered.IndexOf(animationEvent);
            if (baseCharacter.AnimationsTriggered.Count > 0 && index != -1)
            {
                triggerReceived = true;
                waitFor--;
                if (waitFor <= 0)
                {
                    //dump last event, don't want anything to stay 
                    baseCharacter.AnimationsTriggered.RemoveRange(0, index + 1);
                }
            }
            waitingTime += Time.deltaTime;

            if (waitingTime > 5f)
            {
                Debug.LogWarningFormat("We've been waiting for the {0} trigger on {1} for more than 5 seconds... Maybe we're not listening on the right target?",animationEvent, baseCharacter.Id);
            }
            
            // Timing out breaks the loop in the same frame the warning is logged, so the warning
            // appears once.
            if (waitingTime > 5f)
            {
                break;
            }

            yield return null;
        }
        waitFor = 0;
        triggerReceived = false;
        waitingTime = 0f;
        yield return null;

    }
 
}
