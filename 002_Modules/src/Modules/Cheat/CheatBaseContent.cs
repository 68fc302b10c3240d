/*
 * UI entry for one cheat: Init stores the cheat info and shows its name, while ActivateCheat does
 * nothing here and is overridden by subclasses.
 */
using I2.Loc;
using UnityEngine;
using TMPro;

namespace Modules.Cheat
{
    public class CheatBaseContent : MonoBehaviour
    {
        protected CheatInfo cheatInfo;
        public TextMeshProUGUI cheatNameText;


        public virtual void Init(CheatInfo cheatInfo)
        {
            this.cheatInfo = cheatInfo;
            cheatNameText.text = cheatInfo.name;
        }

        public virtual void ActivateCheat()
        {
        }

        void ExecutePropertyCheat()
        {
        }
    }
}
