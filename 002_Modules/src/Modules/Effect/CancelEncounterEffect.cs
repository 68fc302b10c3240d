/*
 * Effect that raises the static OnCancelEncounter callback with the spell's localization key and
 * then ends at once; the callback starts as a no-op, so it does nothing until a listener is
 * attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Board;
using UnityEngine;

namespace Modules.Effect
{
    public class CancelEncounterEffect : BaseEffect
    {
        public static Action<string> OnCancelEncounter = spellNameLoc => { };

        [SerializeField, LocId]
        string spellNameLoc;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            if( OnCancelEncounter != null ) {
                OnCancelEncounter(spellNameLoc);
            }
            yield break;
        }
    }
}
