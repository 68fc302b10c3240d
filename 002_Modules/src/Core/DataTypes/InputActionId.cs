/*
 * Key type for the input module's link table: InputActionIds from equal strings are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class InputActionId : Id<InputActionId>
    {
        public InputActionId(string id) : base(id) {}

        /// <summary>
        /// Every call returns one shared static instance.
        /// </summary>
        public static InputActionId Invalid
        {
            get { return invalid; }
        }

        private static readonly InputActionId invalid = new InputActionId(string.Empty);
    }
}
