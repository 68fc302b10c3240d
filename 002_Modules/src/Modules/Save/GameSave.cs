/*
 * A serializable top-level save, written as MainSave.save in a Save folder under the persistent
 * data path. It keeps the Steam id, the used slots as a flag set, the last selected slot, the
 * rate-game flag and two nested saves. Every setter and slot mutator marks the save dirty. Changes
 * raised by the nested saves through OnDataChange mark it dirty too, until Dispose unsubscribes.
 */
using System.IO;
using Core.Enum;
using Core.Interface;
using Steamworks;
using UnityEngine;

namespace Modules.Save
{
    [System.Serializable]
    public sealed class GameSave : SaveFile
    {
        [SerializeField]
        private ulong steamId;

        [SerializeField]
        private SettingsSave settingsSave;

        [SerializeField]
        private ESlots lastSelectedSlot;

        /// <summary>
        /// Bit flags, one per slot, so several used slots fit in one value.
        /// </summary>
        [SerializeField]
        private ESlots slotsUsed;
        [SerializeField]
        private bool rateGameDone;

        [SerializeField]
        private HeroPackBonusSave heroPackBonusSave;

        [SerializeField]
        private int saveVersion = 1; // kept the default as 1 to alert back office when the save version comes as 0 after json deserialisation failure

        public GameSave() : base()
        {
            // SetDefault must run first, because Init subscribes to the nested saves that it
            // creates.
            SetDefault();
            Init();
        }

        public bool HasOneSlotUsed()
        {
            return slotsUsed != ESlots.NONE;
        }

        public bool IsSlotUsed(ESlots slot)
        {
            // When several flags are passed, this is true only if all of them are set.
            return (slotsUsed & slot) == slot;
        }

        public void SetSlotUsed(ESlots slot)
        {
            slotsUsed |= slot;
            IsDirty = true;
        }

        public void RemoveSlotUsed(ESlots slot)
        {
            // Clears only the given bits, and resets the last selected slot as well when it was
            // the slot removed.
            slotsUsed &= ~slot;
            IsDirty = true;
            if (lastSelectedSlot == slot)
            {
                lastSelectedSlot = ESlots.NONE;
            }
        }

        private void SetDefault()
        {
            settingsSave = new SettingsSave();
            heroPackBonusSave = new HeroPackBonusSave();
            // Without Steam the id keeps the ulong default of zero.
            if (SteamManager.Initialized)
            {
                steamId = SteamUser.GetSteamID().m_SteamID;
            }
        }

        public ulong SteamId 
        {
            get { return steamId; }
            set 
            {
                steamId = value;
                IsDirty = true;
            }
        }

        public bool RateGameDone
        {
            get { return rateGameDone; }
            set
            {
                rateGameDone = value;
                IsDirty = true;
            }
        }

        public SettingsSave SettingsSave { get { return settingsSave; } }

        public ESlots LastSelectedSlot
        {
            get
            {
                return lastSelectedSlot;
            }

            set
            {
                lastSelectedSlot = value;
                IsDirty = true;
            }
        }

        public HeroPackBonusSave PackBonusSave { get { return heroPackBonusSave; } }

        private void Init()
        {
            filePath = Path.Combine(Application.persistentDataPath, "Save");
            fileName = "MainSave.save";
            // Both nested saves share one handler, which only marks this save dirty.
            settingsSave.OnDataChange += OnSettingsSaveChange;
            PackBonusSave.OnDataChange += OnSettingsSaveChange;
        }

        private void OnSettingsSaveChange(SaveData saveData)
        {
            IsDirty = true;
        }

        public void Dispose()
        {
            // Both subscriptions are removed under a check on settingsSave alone.
            if (settingsSave != null)
            {
                settingsSave.OnDataChange -= OnSettingsSaveChange;
                PackBonusSave.OnDataChange -= OnSettingsSaveChange;
            }
        }
    }
}
