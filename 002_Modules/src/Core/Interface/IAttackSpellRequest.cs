/*
 * Attack spell request that is also an IEnumerator, so it can be yielded from a coroutine. It
 * exposes its spell, a Complete flag and Dispose.
 */
using System.Collections;
using Core.DataTypes;
using Modules.AttackSpell;

namespace Core.Interface
{
    public interface IAttackSpellRequest : IEnumerator
    {
        IBaseAttackSpell attackSpell { get; }

        bool Complete { get; }

        void Dispose();
    }
}
