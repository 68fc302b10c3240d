/*
 * Stages the 3D chest sequence, with one inspector entry per rarity holding a light, a chest
 * object and a disappear effect. Init waits, drops the chest of every rarity after a random delay,
 * then lights only the rarities found in the given list, one after another. OpenChests fires the
 * open animation on those rarities, DisappearChests enables every effect and DeactivateAllChests
 * hides all chests and lights. Entries are found by rarity with List.Find, so every ERarity value
 * needs an entry, or the call on the null result throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;

public class ChestSetup : MonoBehaviour
{
    /// <summary>
    /// One entry per rarity. It wraps the scene objects that the chest sequence turns on and off.
    /// </summary>
    [Serializable]
    public class ChestSetupEntry
    {
        [SerializeField] private ERarity                rarity;
        [SerializeField] private GameObject             light;
        [SerializeField] private GameObject             chest;
        [SerializeField] private GameObject             disappearVFX;

        public ERarity Rarity
        {
            get { return rarity; }
        }

        public void ActivateLight(bool activate)
        {
            light.SetActive(activate);
        }
        public GameObject Chest
        {
            get { return chest; }
        }
        public GameObject DisappearVFX
        {
            get { return disappearVFX; }
        }
    }
    
    [SerializeField] private List<ChestSetupEntry>  chestEntries;
    
    /// <summary>
    /// The drops are started with StartCoroutine and not yielded, so they all run in parallel. The
    /// one-second wait starts right after they are launched, and since each drop waits at most 0.5
    /// s, every chest has dropped before the first light. The lights are yielded one by one, each
    /// after 0.3 to 0.9 s, so three lit rarities take between 0.9 and 2.7 s.
    /// </summary>
    public IEnumerator Init(List<ERarity> chestRarity)
    {
        yield return new WaitForSeconds(3f);
        
        List<ChestSetupEntry> toActivateLight = new List<ChestSetupEntry>();
        // Loops over every enum value, so every chest drops even if its rarity is absent from the
        // list. Each light is switched off first. Contains is checked once per rarity, so several
        // chests of one rarity still light it only once.
        foreach (ERarity rarity in Enum.GetValues(typeof(ERarity)))
        {
            ChestSetupEntry chestEntry = chestEntries.Find(x => x.Rarity == rarity);
            chestEntry.ActivateLight(false);
            if (chestRarity.Contains(rarity))
            {
                toActivateLight.Add(chestEntry);
            }
            StartCoroutine(DropChest(chestEntry));
        }

        yield return new WaitForSeconds(1f);
        foreach (ChestSetupEntry chestEntry in toActivateLight)
        {
            yield return StartCoroutine(ActivateLight(chestEntry));
        }
        
        // Adds one more frame before a caller yielding on Init resumes.
        yield return null;
    }
    
    public IEnumerator ActivateLight(ChestSetupEntry chestEntry)
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.3f, 0.9f));
        chestEntry.ActivateLight(true);
    }

    public void ActivateDisappearVFX(ChestSetupEntry chestEntry)
    {
        chestEntry.DisappearVFX.SetActive(true);
    }
    
    /// <summary>
    /// Only rarities in the list get the Open trigger; the other chests stay closed until
    /// DeactivateAllChests hides them.
    /// </summary>
    public void OpenChests(List<ERarity> chestRarity)
    {
        foreach (ERarity rarity in Enum.GetValues(typeof(ERarity)))
        {
            ChestSetupEntry chestEntry = chestEntries.Find(x => x.Rarity == rarity);
            if (chestRarity.Contains(rarity))
            {
                chestEntry.Chest.GetComponent<Animator>().SetTrigger("Open");
            }
        }
    }
    
    private IEnumerator DropChest(ChestSetupEntry chestEntry)
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.5f));
        chestEntry.Chest.SetActive(true);
        chestEntry.Chest.GetComponent<Animator>().SetTrigger("Drop");
        
        // Each drop plays its own fall sound, so the sounds are staggered by the random delays.
        GameEngine.Module<ISoundModule>().PlaySound(new SoundId("SFX_Menu_ChestFall"));
    }

    /// <summary>
    /// Hides the lights and chests of every entry, whether or not they were dropped or opened.
    /// </summary>
    internal void DeactivateAllChests()
    {
        foreach (ChestSetupEntry chestEntry in chestEntries)
        {
            chestEntry.ActivateLight(false);
            chestEntry.Chest.SetActive(false);
        }
    }

    internal void DisappearChests()
    {
        foreach (ChestSetupEntry chestEntry in chestEntries)
        {
            ActivateDisappearVFX(chestEntry);
        }
    }
}
