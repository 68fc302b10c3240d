/*
 * When the character's death animation finishes, removes its visual from the scene through the
 * BaseCharacter on the same object.
 */
using Modules.Character;
using UnityEngine;


[RequireComponent(typeof(BaseCharacter))]
public class AcererakBehaviourWhenKilled : MonoBehaviour
{
    
    BaseCharacter baseCharacter;

    public void Awake()
    {
        baseCharacter = GetComponent<BaseCharacter>();
        baseCharacter.DeadAnimationOver += PlayDeathBehaviour;
    }

    private void PlayDeathBehaviour(BaseCharacter sender)
    {
        baseCharacter.RemoveVisual();
    }
}
