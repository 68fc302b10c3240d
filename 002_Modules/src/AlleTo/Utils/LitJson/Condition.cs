/*
 * Internal list of five conditions, numbered 0 to 4 in declaration order.
 */
namespace AlleTo.Utils.LitJson {

    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }

}
