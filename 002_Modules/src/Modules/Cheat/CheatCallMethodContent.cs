/*
 * Cheat entry that calls Execute on its info when activated, but only if that info is a
 * CallMethodCheatInfo; otherwise nothing happens.
 */
using UnityEngine;

namespace Modules.Cheat
{
    public class CheatCallMethodContent : CheatBaseContent
    {
        public override void Init(CheatInfo cheatInfo)
        {
            base.Init(cheatInfo);
            this.cheatInfo = cheatInfo;
        }

        public override void ActivateCheat()
        {
            if (cheatInfo is CallMethodCheatInfo methodCheatInfo)
            {
                methodCheatInfo.Execute();
            }
        }
    }
}
