using Core.DataTypes;
using UnityEngine;

namespace Core.Interface
{
    /// <summary>
    /// Request getters hand out objects that must be disposed once they are no longer needed, as
    /// stated for attack spells below.
    /// </summary>
    public interface IDatabasesHolder : IBaseModule, System.IDisposable
    {
        /// <summary>
        /// Returns an attack spell request for the attackSpellId.
        /// An 'id.Value' ('effect') can be given, in which case, we're looking for the attackSpell with the corresponding effect.
        /// If 'id' is null, returns the default Attack Spell attackSpell.
        /// Don't forget to dispose attackSpellRequest when it's no longer needed.
        /// </summary>
        /// <param name="id"> a string specifing the weapon type ('effect') </param>
        IAttackSpellRequest GetAttackSpellRequest(AttackSpellId id);
        
        /// <summary>
        /// String overload of the AttackSpellId lookup above.
        /// </summary>
        IAttackSpellRequest GetAttackSpellRequest(string id);
        
        /// <summary>
        /// The container Transform is passed for the status object.
        /// </summary>
        IStatusRequest GetStatusRequest(StatusDataId statusDataId, Transform container);
        
        IStatusRequest GetStatusRequest(string id, Transform container);
        
        IQuestRequest GetQuestRequest(QuestId id);
        
        IQuestRequest GetQuestRequest(string id);
        
        ISpellCardRequest GetSpellCardRequest(Modules.SpellCard.SpellCardWithPosition scwp);
        
        /// <summary>
        /// source may be omitted, since it defaults to null.
        /// </summary>
        ISpellCardRequest GetSpellCardRequest(SpellCardId id, IEntity source = null);
        
        ISpellCardRequest GetSpellCardRequest(string id, IEntity source = null);
    }
}
