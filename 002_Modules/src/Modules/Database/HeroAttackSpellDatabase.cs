/*
 * Editor-filled data for hero attack spells: a list of available spell ids, and slots that pair a
 * power type and subtype with a default spell id. Both are exposed as read-only collections.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using UnityEngine;

namespace Modules.Database
{
    public class HeroAttackSpellDatabase : ScriptableObject
    {
        [SerializeField] private HeroAttackSpellEntry[] spellSlots;
        [SerializeField] private HeroAttackSpellWrapper[] spells;
        /// <summary>
        /// A new list is projected from the wrappers on every access, so each read returns a
        /// separate snapshot and costs a LINQ pass over the array.
        /// </summary>
        public ReadOnlyCollection<AttackSpellId> Spells => new ReadOnlyCollection<AttackSpellId>(spells.Select(s => s.Spell).ToList());
        /// <summary>
        /// ReadOnlyCollection wraps the serialized array without copying it, so this view reflects
        /// the live array contents.
        /// </summary>
        public ReadOnlyCollection<HeroAttackSpellEntry> SpellSlots => new ReadOnlyCollection<HeroAttackSpellEntry>(spellSlots);
    }
    //remplit dans editor
    [System.Serializable]
    public class HeroAttackSpellWrapper
    {
        [SerializeField, IdFromDatabase(typeof(AttackSpellId))] private AttackSpellId spell;
        public AttackSpellId Spell => spell;
    }

    //valeur recupérer dans le jeu
    [System.Serializable]
    public class HeroAttackSpellEntry
    {
        [SerializeField] private EPowerType powerType;
        [SerializeField] private EPowerSubType powerSubType;
        [SerializeField, IdFromDatabase(typeof(AttackSpellId))] private AttackSpellId defaultSpell;
        
        public EPowerType PowerType => powerType;
        public EPowerSubType PowerSubType => powerSubType;
        public AttackSpellId DefaultSpell => defaultSpell;
    }
}
