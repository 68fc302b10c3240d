/*
 * Serializable save holding one bool, exposed read-only with no setter.
 */
using Core.Interface;
using Modules.Tutorial;
using UnityEngine;

namespace Modules.Save
{
    [System.Serializable]
    public sealed class MCASave
    {
        [SerializeField]
        private bool dummyBoolSave;

        public MCASave() : base() { }

        public bool DummyBoolSave { get { return dummyBoolSave; } }
    }
}
