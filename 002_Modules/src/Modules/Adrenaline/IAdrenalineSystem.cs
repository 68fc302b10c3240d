/*
 * Adrenaline contract using AdrenalineSystem's nested types: add by quantity, read the reserve,
 * activate for a source as a caller-stepped IEnumerator, or prevent an encounter.
 */
using Core.Interface;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Adrenaline
{
    public interface IAdrenalineSystem
    {
        event AdrenalineSystem.OnAdrenalineChangedEvent OnAdrenalineChanged;

        int GetReservedAdrenaline();

        void AddAdrenaline(int quantity);

        IEnumerator ActivateAdrenaline(IEntity source);

        void PreventEncounter();

        AdrenalineSystem.AdrenalineInfo GetAdrenalineInfo();
    }

}
