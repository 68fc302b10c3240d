/*
 * Holds a tab's ETab value; OnTabClick raises OnTabClickEvent, which ArmoryTabSelector listens to.
 */
using System;
using UnityEngine;

public class ArmoryTab : MonoBehaviour {
    public event Action OnTabClickEvent = () => { };
    [SerializeField] private ArmoryTabSelector.ETab tab;

    public ArmoryTabSelector.ETab Tab
    {
        get { return tab; }
    }

    public void OnTabClick()
    {
        OnTabClickEvent();
    }
}
