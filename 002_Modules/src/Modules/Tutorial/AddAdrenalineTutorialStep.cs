/*
 * Tutorial step that adds the serialized quantity of adrenaline to the current game session
 * through the session module, then ends in the same frame.
 */
#region Usings

using System.Collections;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
#endregion


namespace Modules.Tutorial
{
    public class AddAdrenalineTutorialStep : BaseTutorialStep
    {
        [SerializeField]
        private int quantity;

        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            GameEngine.Module<IGameSessionModule>().AddAdrenaline(quantity);
            yield break;
        }
    }
}
