/*
 * Input modes, with None as the default zero and Default as 1.
 */
namespace Core.Enum
{
    public enum EInputMode
    {
        None,
        Default
    }
}
