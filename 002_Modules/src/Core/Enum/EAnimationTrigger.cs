/*
 * Animation triggers numbered 0 to 4, with None as the default zero.
 */
namespace Core.Enum
{
    public enum EAnimationTrigger
    {
        None,
        Attack1,
        Attack2,
        DodgeHit,
        ReceiveHit
    }
}
