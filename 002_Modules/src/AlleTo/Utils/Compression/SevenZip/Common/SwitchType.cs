/*
 * Names five switch forms, numbered 0 to 4 in declaration order, Simple being the default.
 */
namespace AlleTo.Utils.Compression.SevenZip.Common
{
    public enum SwitchType
    {
        Simple,
        PostMinus,
        LimitedPostString,
        UnLimitedPostString,
        PostChar
    }
}
