/*
 * Cursor kinds numbered 0 to 4, with Default as the zero value.
 */
namespace Core.Enum
{
    public enum ECursorType
    {
        Default,
        Movement,
        DblMovement,
        Interract,
        Attack
    }
}
