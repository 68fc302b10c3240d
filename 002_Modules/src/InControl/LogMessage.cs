/*
 * A log line pairing its text with an Info, Warning or Error type.
 */
namespace InControl {
    public struct LogMessage {
        public string text;
        public LogMessageType type;
    }
}
