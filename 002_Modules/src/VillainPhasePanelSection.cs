/*
 * Villain phase section relying entirely on the base show, hide and outro behaviour.
 */
using UnityEngine;

public class VillainPhasePanelSection : PhasePanelSection
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
