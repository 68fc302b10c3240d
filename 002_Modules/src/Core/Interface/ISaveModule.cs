/*
 * Save access: generic text or binary files per save id through handles, a main object per handle,
 * the game save and per-slot saves, slot selection, and load events.
 */
using Core.Enum;
using Modules.Save;
using Core.DataTypes;

namespace Core.Interface
{
    /// <summary>
    /// K is covariant and must have a parameterless constructor; Main exposes the handle's main
    /// object and SaveMain writes it.
    /// </summary>
    public interface ISaveHandle<out K> where K : new()
    {
        bool Exists(string fileName);
        void SaveTextFile(string fileName, object data);

        T LoadTextFile<T>(string fileName);
        void SaveBinaryFile(string fileName, object data);

        T LoadBinaryFile<T>(string fileName);
        
        K Main { get; }

        void SaveMain();
    }

    public interface ISaveModule : IBaseModule, System.IDisposable
    {
        ISaveHandle<K> GetSaveHandle<K>(SaveId saveId) where K : new();

        ISaveHandle<MCASave> GetMCASaveHandle();
        
        void Delete(SaveId saveId);
        /// <summary>
        /// Raised after the game save loads, while OnSlotLoadedEvent carries the slot and its
        /// SlotSave.
        /// </summary>
        event System.Action OnGameSaveLoadedEvent;
        GameSave GameSave { get; }
        void DeleteSlotSave(ESlots slot);
        SlotSave CreateSlotSave(ESlots slot);
        ESlots SelectedSlot { get; set; }
        event System.Action<ESlots, SlotSave> OnSlotLoadedEvent;
        void SaveGameSave();
        SlotSave GetSelectedSlotSave();
        void SaveSelectedSlotSave();
        SlotSave GetSlotSave(ESlots slot);
        
        RateGameConfig GetRateGameConfig();
    }
}
