/*
 * Unity component base whose PerformAction does nothing, so subclasses such as MonsterBehaviour
 * override it.
 */
using Core.DataTypes;
using Core.Enum;
using Modules.Actions;
using UnityEngine;

namespace Modules.Behaviours
{
    public class CharacterBehaviour : MonoBehaviour
    {
        #region Public Methods

        public virtual void PerformAction()
        {
        }

        #endregion
    }
}
