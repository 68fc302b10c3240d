/*
 * Severity levels for log messages; Info is value 0 and the default.
 */
namespace InControl {
    public enum LogMessageType {
        Info,
        Warning,
        Error
    }
}
