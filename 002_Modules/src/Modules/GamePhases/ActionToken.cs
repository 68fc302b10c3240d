/*
 * Holds one ActionTokenType, set once by the constructor and exposed read-only.
 */
namespace Modules.GamePhases {
    public class ActionToken {

        ActionTokenType type;

        public ActionToken(ActionTokenType type){
            this.type = type;
        }

        public ActionTokenType Type {
            get { return type; }
        }
    }
}
