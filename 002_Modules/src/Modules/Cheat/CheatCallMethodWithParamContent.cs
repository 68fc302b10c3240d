/*
 * Cheat entry that passes the input field's raw text to a CallMethodParamCheatInfo when activated;
 * other info types are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Modules.Cheat
{
    public class CheatCallMethodWithParamContent : CheatBaseContent
    {
        public InputField inputField;
        
        public override void ActivateCheat()
        {
            if (cheatInfo is CallMethodParamCheatInfo methodCheatInfo)
            {
                methodCheatInfo.Execute(inputField.text);
            }
        }
    }
}
