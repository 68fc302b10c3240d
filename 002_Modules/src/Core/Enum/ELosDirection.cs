/*
 * Each direction carries an explicit multiple of 45 from 0 to 315, with Backward = 0 and Forward =
 * 180. Casts therefore give these values, not the declaration order.
 */
namespace Core.Enum
{
    public enum ELosDirection
    {
        Forward = 180,
        ForwardRight = 225,
        ForwardLeft = 135,
        Right = 270,
        Left = 90,
        BackwardRight = 315,
        BackwardLeft = 45,
        Backward = 0
    }
}
