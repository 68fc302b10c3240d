/*
 * Input module settings asset. It holds the name of the scroll wheel axis, the input actions
 * listed as immune to input locks, and the InputLinkGroups of default bindings. Each property
 * returns the serialized value or list itself.
 */
using System.Collections.Generic;
using Core.DataTypes;
using UnityEngine;

namespace Modules.AlbeTiaInput
{
    public class InputModuleConfig : ScriptableObject
    {
        [SerializeField]
        private string scrollWheelAxisName;

        [SerializeField]
        private List<InputActionId> inputLockImmunity;

        [SerializeField]
        private List<InputLinkGroup> groups;

        public List<InputLinkGroup> Groups
        {
            get { return groups; }
        }

        public string ScrollWheelAxisName
        {
            get { return scrollWheelAxisName; }
        }

        public List<InputActionId> InputLockImmunity
        {
            get { return inputLockImmunity; }
        }
    }
}
