/*
 * When the character dies, queues one spell picked at random from a configured list as a pending
 * spell at the death position, then waits for the phases module to report spell casts. The queued
 * request is kept in spellCasted so the cast handler can tell its own spell from any other cast.
 * On a match it raises the static OnSpellCardCast event, shows localized floating text over the
 * character and spawns a visual effect on the spell's source. OnDestroy disposes that effect and
 * drops both subscriptions.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using I2.Loc;
using Modules.Character;
using Modules.SpellCard;
using Modules.Vfx;
using UnityEngine;

[RequireComponent(typeof (BaseCharacter))]
public class CastRandomSpellWhenKilled : MonoBehaviour
{
	
	/// <summary>
	/// Starts as an empty handler, so invoking it works even with no subscribers.
	/// </summary>
	public static SpellCardEvent OnSpellCardCast = (object a) => { };

	public delegate void SpellCardEvent(object sender);
    BaseCharacter baseCharacter;
    [SerializeField] private List<SpellCardId> spells;
    [SerializeField] [LocId] private string floatingTextLoc;
    [SerializeField] private GenericId vfxId;
    [SerializeField] private VfxArguments args;
    private SpellCardWithPosition spellCasted;

    private VfxObject vfx;
	
	
    public void Awake()
    {
        baseCharacter = GetComponent<BaseCharacter>();
        
        
        baseCharacter.OnDie += CastRandomSpellOnDie;
        GameEngine.Module<IGamePhasesModule>().OnSpellCardCast += OnSpellCast;
    }



    private void CastRandomSpellOnDie(BaseCharacter character, IEntity source)
    {
        var phasesModule = GameEngine.Module<IGamePhasesModule>();
        var position = new Vector3(baseCharacter.Position.x, baseCharacter.Position.y, baseCharacter.Position.z);
        // Random.Range with ints excludes the upper bound, so with three spells the index is 0, 1
        // or 2; the list needs at least one entry.
        int random = Random.Range(0, spells.Count);
        // Marks the dead character as no longer occupying its square.
        character.OccupySquare = false;
        spellCasted = new SpellCardWithPosition(spells[random], position, character); ;
        phasesModule.AddPendingSpellId(spellCasted);
        
    }

    private void OnSpellCast(SpellCardWithPosition scwp, BaseSpellCard spell)
    {
        if (scwp == spellCasted)
        {
            if (OnSpellCardCast != null)
            {
                OnSpellCardCast(spell);
            }
            ((IEntity)baseCharacter).ShowFloatingText(ScriptLocalization.Get(floatingTextLoc),FloatingTextItem.FloatingTextType.SpellWard);
            IVfxModule module = GameEngine.Module<IVfxModule>();
            vfx = module.SpawnVfx(scwp.source.Transform, vfxId, args, null);
        }
    }

    private void OnDestroy()
    {
        if (vfx!=null)
        {
            vfx.Dispose(true);
        }
        
        if (baseCharacter != null)
        {
            baseCharacter.OnDie -= CastRandomSpellOnDie;

        }
        
        // Removes the handler that Awake added to the phases module, which this component does not
        // own.
        GameEngine.Module<IGamePhasesModule>().OnSpellCardCast -= OnSpellCast;
        
    }
}
