/*
 * Hit outcomes numbered 0 to 2, with Miss as the default zero.
 */
namespace Core.Enum
{
    public enum EHitResult
    {
        Miss,
        Hit,
        CriticalHit
    }
}
