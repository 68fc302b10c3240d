/*
 * Reasons a binding can be refused; None, value 0, is the default.
 */
namespace InControl {
    public enum BindingSourceRejectionType {
        None,
        DuplicateBindingOnAction,
        DuplicateBindingOnActionSet
    }
}
