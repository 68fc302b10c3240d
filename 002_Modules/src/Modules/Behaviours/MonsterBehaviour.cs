/*
 * Character behaviour whose PerformAction only logs the component's name to the Unity console.
 */
using Core.DataTypes;
using Core.Enum;
using Modules.Actions;
using UnityEngine;

namespace Modules.Behaviours
{
    public class MonsterBehaviour : CharacterBehaviour
    {
        #region Public Methods

        public override void PerformAction()
        {
            Debug.Log($"Performing : {name}");
        }

        #endregion
    }
}
