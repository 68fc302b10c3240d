/*
 * Input ranges named by start and end, from None at 0 to Everything at 9.
 */
namespace InControl {
    public enum InputRangeType {
        None,
        MinusOneToOne,
        OneToMinusOne,
        ZeroToOne,
        ZeroToMinusOne,
        OneToZero,
        MinusOneToZero,
        ZeroToNegativeInfinity,
        ZeroToPositiveInfinity,
        Everything
    }
}
