/*
 * Spell card request that can be yielded until Complete and then disposed.
 */
using System.Collections;
using Core.DataTypes;
using Modules.SpellCard;

namespace Core.Interface
{
    public interface ISpellCardRequest : IEnumerator
    {
        ISpellCard spellCard { get; }
        
        bool Complete { get; }

        void Dispose();
    }
}
