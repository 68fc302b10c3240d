/*
 * Shows one toggle per configured hero pack bonus and hides the rows for packs the player does not
 * own. Each owned pack's on/off choice is kept in a buffer until SaveChanges writes it to the pack
 * system and saves. Awake reads the pack system, fills the buffer and deactivates the whole panel
 * when no configured pack is owned. While a game session is active, the toggles still show their
 * state but cannot be changed and are tinted with deactivatedColor.
 */
using System;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeroPackPanel : MonoBehaviour
{
    [Serializable]
    private class HeroPackBonusToggle
    {
        [SerializeField]
        private GameObject layout;
        [SerializeField]
        private TextMeshProUGUI label;
        [SerializeField]
        private Image checkmark;
        [SerializeField]
        private Toggle toggle;
        [SerializeField]
        private GenericId packId;

        public GenericId PackId
        {
            get
            {
                return packId;
            }
        }

        public Toggle Toggle
        {
            get
            {
                return toggle;
            }
        }

        public GameObject Layout
        {
            get
            {
                return layout;
            }
        }

        public TextMeshProUGUI Label
        {
            get
            {
                return label;
            }
        }

        public Image Checkmark
        {
            get
            {
                return checkmark;
            }
        }
    }
    
    [SerializeField]
    private List<HeroPackBonusToggle> heroPackBonus;
    [SerializeField]
    private Color deactivatedColor;
    
    private IHeroPackSystem packSystem;
    /// <summary>
    /// Holds an entry only for owned packs, keyed by pack id and filled in Awake. It holds pending
    /// states that SaveChanges pushes to the pack system.
    /// </summary>
    private Dictionary<GenericId, bool> packActivationBuffer = new Dictionary<GenericId, bool>(4);
    private bool isInit;

    public void Awake()
    {
        packSystem = GameEngine.Module<IInventoryModule>().PackSystem;
        InitPackActivationBuffer();
        // An empty buffer means none of the configured packs is owned, so there is nothing to
        // show.
        if (packActivationBuffer.Count <= 0)
        {
            gameObject.SetActive(false);
        }

        // Set last, so that any TogglePackActivation call made while the toggles are first set up
        // stores the state but sends no analytics event.
        isInit = true;
    }

    private void InitPackActivationBuffer()
    {
        bool isGameActive = GameEngine.Module<IGameSessionModule>().IsGameActive;
        foreach (HeroPackBonusToggle b in heroPackBonus)
        {
            if (packSystem.IsPackOwned(b.PackId))
            {
                bool isPackActive = packSystem.IsPackBonusActive(b.PackId);
                packActivationBuffer.Add(b.PackId, isPackActive);
                // Starts from the pack system's current state, so saving without touching the
                // toggles rewrites the same values.
                b.Toggle.isOn = isPackActive;
                b.Toggle.interactable = !isGameActive;
                b.Label.color = (isGameActive ? deactivatedColor : Color.white);
                b.Checkmark.color = (isGameActive ? deactivatedColor : Color.white);
            }
            else
            {
                b.Layout.SetActive(false);
            }
        }
    }

    public void TogglePackActivation(int packIndex)
    {
        // packIndex is a position in the serialized heroPackBonus list and must be in range.
        HeroPackBonusToggle heroPackBonusToggle = heroPackBonus[packIndex];
        GenericId packId = heroPackBonusToggle.PackId;
        // The indexer adds the key if it is missing, so a call for a pack skipped in Awake would
        // also get saved.
        packActivationBuffer[packId] = heroPackBonusToggle.Toggle.isOn;
        if (isInit)
        {
            AnalyticsManager.HeroPackBonusToggled(packSystem.GetPackEntry(packId).AnalyticPackBonusId, heroPackBonusToggle.Toggle.isOn);
        }
    }

    public void SaveChanges()
    {
        foreach (KeyValuePair<GenericId, bool> kvp in packActivationBuffer)
        {
            // Every buffered pack is written, changed or not, and then the activation state is
            // saved once.
            packSystem.ToggleHeroPackBonus(kvp.Key, kvp.Value);
        }
        packSystem.SaveHeroPackBonusActivation();
    }
}
