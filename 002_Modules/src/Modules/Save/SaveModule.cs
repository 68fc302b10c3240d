/*
 * Keeps one game-wide save and one save per slot as JSON text files at paths taken from the loaded
 * SaveModuleConfig, and passes that text through EncryptorDecryptor when isBinary is set.
 * Initialize_Internal must finish before LoadGameSaveOrInit or any other member that reads config.
 * Slot saves count only once LoadSlotSave or CreateSlotSave adds them to slotsSave: lookups,
 * saving and deleting all go through that list. Separately, save handles keyed by SaveId each own
 * a folder under persistentDataPath/Save with a "main" JSON file, plus any other files the caller
 * writes there as JSON or with BinaryFormatter.
 */
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Screen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Modules.Save
{
    /// <summary>
    /// Fields marked NonSerialized stay out of what JsonUtility or BinaryFormatter writes, so after
    /// a load they hold their defaults: null paths and a false dirty flag.
    /// </summary>
    [Serializable]
    public class SaveFile
    {
        [NonSerialized] protected string filePath;
        [NonSerialized] protected string fileName;
        [NonSerialized] private bool isDirty;

        public string FilePath => filePath;
        public string FileName => fileName;
        /// <summary>
        /// Path.Combine throws ArgumentNullException if either part is still null.
        /// </summary>
        public string CombinedPath => Path.Combine(filePath, fileName);

        public bool IsDirty
        {
            get
            {
                return isDirty;
            }

            set
            {
                isDirty = value;
            }
        }
    }

    public class SaveModule : BaseModule, ISaveModule
    {
        /// <summary>
        /// Static, so the outer static file helpers and every SaveHandle share it. Each constructor
        /// call replaces it, and Dispose sets it to null.
        /// </summary>
        private static BinaryFormatter binaryFormatter;

        /// <summary>
        /// Starting each event with an empty handler lets the code raise it without a null check.
        /// </summary>
        public event Action OnGameSaveCreatedEvent = () => { };
        public event Action OnGameSaveLoadedEvent = () => { };
        public event Action<ESlots, SlotSave> OnSlotLoadedEvent = (a, b) => { };

        private SaveId gameSaveId;
        private DirectoryInfo saveDirectory;
        /// <summary>
        /// One handle per SaveId. Values are typed object because handles for different K types
        /// share this map.
        /// </summary>
        private Dictionary<SaveId, object> saveHandleById;

        private IAssetRequest<SaveModuleConfig> configRequest;
        private SaveModuleConfig config;

        private GameSave gameSave;
        private ESlots selectedSlot;

        public GameSave GameSave => gameSave;
        /// <summary>
        /// True means file text goes through EncryptorDecryptor; false writes plain JSON. Both
        /// modes write text, not binary.
        /// </summary>
        private bool isBinary = true;            
        private List<SlotSaveLink> slotsSave = new List<SlotSaveLink>();

        class SlotSaveLink
        {
            private ESlots slot;
            private FileInfo slotSaveFileInfo;
            private SlotSave slotSave;

            public SlotSaveLink(ESlots slot, SlotSave slotSave, FileInfo slotSaveFileInfo)
            {
                this.slot = slot;
                this.slotSave = slotSave;
                this.slotSaveFileInfo = slotSaveFileInfo;
            }

            public ESlots Slot => slot;
            public SlotSave SlotSave => slotSave;
            public FileInfo SlotSaveFileInfo => slotSaveFileInfo;
        }

        public SaveModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
        {
            // Used only to build save handle folders; the game and slot files go to paths from
            // config.
            saveDirectory = new DirectoryInfo(Path.Combine(Application.persistentDataPath, "Save"));
            binaryFormatter = new BinaryFormatter();

            saveHandleById = new Dictionary<SaveId, object>();
        }

        /// <summary>
        /// Needs config, so call it after Initialize_Internal. A slot marked used whose file fails
        /// to load, for example because the file is missing, is marked unused. A LastSelectedSlot
        /// that points at an unused slot is reset to NONE.
        /// </summary>
        public void LoadGameSaveOrInit()
        {
            Debug.Log("Save path: " + config.GameSaveFileInfo.FullName);
            FileInfo gameSaveFileInfo = config.GameSaveFileInfo;
            if (gameSaveFileInfo.Exists)
            {
                try
                {
                    GameSave save = LoadSaveFile<GameSave>(gameSaveFileInfo);
                    gameSave = save;

                    // Load Slot
                    foreach (var enumValue in Enum.GetValues(typeof(ESlots)))
                    {
                        if ((ESlots)enumValue == ESlots.NONE)
                            continue;

                        if (gameSave.IsSlotUsed((ESlots)enumValue))
                        {
                            // Passing the game save's id makes LoadSlotSave reject slot files
                            // written under another non-zero id.
                            if (LoadSlotSave((ESlots)enumValue, gameSave.SteamId) == null)
                                gameSave.RemoveSlotUsed((ESlots)enumValue);
                        }
                        else if (gameSave.LastSelectedSlot == (ESlots)enumValue)
                        {
                            gameSave.LastSelectedSlot = ESlots.NONE;
                        }
                    }

                    OnGameSaveLoadedEvent();
                }
                catch (Exception)
                {
                    // Any exception while reading, decrypting or parsing the game save replaces it
                    // with a fresh one and drops every loaded slot save.
                    Debug.LogError("Loading Game Save failed, is the file corrupted or steamId not the same? (Game Save reset)");
                    CreateGameSave();
                }

                // Runs whether the load worked or was reset. When Steamworks is up and its user id
                // differs from the stored one, the game save is replaced. Steamworks exceptions
                // are swallowed, and the current gameSave is kept.
                try
                {
                    if (SteamManager.Initialized)
                    {
                        ulong steamId = Steamworks.SteamUser.GetSteamID().m_SteamID;
                        if (gameSave.SteamId != steamId)
                        {
                            Debug.LogError("Loading Game Save not the same SteamId (Game Save reset)");
                            CreateGameSave();
                        }
                    }
                }
                catch(Exception)
                { }

            }
            else
            {
                CreateGameSave();
            }

            Debug.Log("Path : " + gameSaveFileInfo.FullName);
            // Every branch above has set gameSave before this line reads it.
            Debug.Log("Screenheight : " + gameSave.SettingsSave.ScreenResolutionHeight);
        }

        /// <summary>
        /// Only writes when a game save exists; otherwise it just logs an error.
        /// </summary>
        public void SaveGameSave()
        {
            if (SteamManager.Initialized)
            {
                string steamName = Steamworks.SteamFriends.GetPersonaName();
                Debug.Log("Profile Name : " + steamName);

                Debug.Log("SteamId : " + Steamworks.SteamUser.GetSteamID().m_SteamID);
            }

            if (gameSave != null)
            {
                SaveSaveFile(gameSave, config.GameSaveFileInfo);
            }
            else
            {
                Debug.LogError("Trying to save without initializing GameSave");
            }
        }

        /// <summary>
        /// Returns default(T), which is null for class saves, when the file is null or missing.
        /// Read, decrypt and parse exceptions reach the caller.
        /// </summary>
        private T LoadSaveFile<T>(FileInfo fileInfo)
        {
            if (fileInfo == null || !fileInfo.Exists)
                return default(T);

            if (isBinary)
            {                                                
                using (StreamReader reader = fileInfo.OpenText())
                {
                    string encryptedText = reader.ReadToEnd();
                    // Writing applies this same call to the JSON, so a file reads back only if
                    // applying the routine twice gives the original text.
                    string decryptedText = EncryptorDecryptor.EncryptDecrypt(encryptedText);
                    return JsonUtility.FromJson<T>(decryptedText);
                }
            }
            else
            {
                using (StreamReader reader = fileInfo.OpenText())
                {
                    string saveContent = reader.ReadToEnd();
                    return JsonUtility.FromJson<T>(saveContent);
                }
            }
        }

        /// <summary>
        /// Only config.GameSaveDirectoryInfo is created here. CreateText needs the target file's
        /// own folder to exist, and it replaces any file already there.
        /// </summary>
        private void SaveSaveFile(SaveFile save, FileInfo fileInfo)
        {
            if (save == null || fileInfo == null)
                return;

            DirectoryInfo directoryInfo = config.GameSaveDirectoryInfo;

            if (!directoryInfo.Exists)
                directoryInfo.Create();

            if (isBinary)
            {                
                // The true argument makes the JSON pretty-printed before it is encrypted.
                string text = JsonUtility.ToJson(save, true);
                string encryptedText = EncryptorDecryptor.EncryptDecrypt(text);
                using (StreamWriter writer = fileInfo.CreateText())
                {
                    writer.Write(encryptedText);
                }
            }
            else
            {
                using (StreamWriter writer = fileInfo.CreateText())
                {
                    writer.Write(JsonUtility.ToJson(save, true));     
                }
            }
        }

        /// <summary>
        /// The setter stores the slot as LastSelectedSlot, writes the game save, then raises
        /// OnSlotLoadedEvent. It loads nothing from disk, so handlers get null when the slot is
        /// NONE or not in slotsSave.
        /// </summary>
        public ESlots SelectedSlot
        {
            get { return selectedSlot; }
            set
            {
                selectedSlot = value;
                gameSave.LastSelectedSlot = selectedSlot;
                SaveGameSave();

                OnSlotLoadedEvent(selectedSlot, GetSelectedSlotSave());
            }
        }

        public SlotSave GetSelectedSlotSave()
        {
            if (selectedSlot == ESlots.NONE)
                return null;
            else
                return GetSlotSave(selectedSlot);
        }

        /// <summary>
        /// The spinner is shown even when nothing is written, either because no slot is selected or
        /// because that slot is not in slotsSave.
        /// </summary>
        public void SaveSelectedSlotSave()
        {
            ShowSpinner();

            if (selectedSlot == ESlots.NONE)
                return;

            SlotSaveLink link = slotsSave.Find(x => x.Slot == selectedSlot);

            if (link != null)
                SaveSlotSave(link.SlotSave);
        }

        /// <summary>
        /// For an unused slot it builds an empty SlotSave, marks the slot used and writes it.
        /// SaveSlotSave also writes the game save, so the used flag reaches disk. For a used slot
        /// it returns the loaded save, which is null if that slot was never loaded.
        /// </summary>
        public SlotSave CreateSlotSave(ESlots slot)
        {
            ShowSpinner();

            if (!gameSave.IsSlotUsed(slot))
            {
                SlotSave save = new SlotSave();
                SlotSaveLink link = new SlotSaveLink(slot, save, config.SlotSaveFileInfo(slot));
                gameSave.SetSlotUsed(slot);
                slotsSave.Add(link);

                SaveSlotSave(save);

                return save;
            }
            else
                return GetSlotSave(slot);
        }

        /// <summary>
        /// Acts only when the slot is marked used and loaded. It deletes the file, clears the used
        /// flag and any matching LastSelectedSlot, removes the slot's links and writes the game
        /// save.
        /// </summary>
        public void DeleteSlotSave(ESlots slot)
        {
            if (gameSave.IsSlotUsed(slot))
            {
                SlotSaveLink link = slotsSave.Find(x => x.Slot == slot);

                if(link != null)
                {
                    // delete file
                    link.SlotSaveFileInfo.Delete();
                    gameSave.RemoveSlotUsed(slot);
                    if (gameSave.LastSelectedSlot == slot)
                        gameSave.LastSelectedSlot = ESlots.NONE;
                    slotsSave.RemoveAll(x => x.Slot == slot);
                    SaveGameSave();
                }
            }
        }

        /// <summary>
        /// Null when the slot has no link in slotsSave.
        /// </summary>
        public SlotSave GetSlotSave(ESlots slot)
        {
            SlotSaveLink link = slotsSave.Find(x => x.Slot == slot);
            return link?.SlotSave;
        }

        /// <summary>
        /// Returns null when the file is missing, its id does not match, or an exception is caught.
        /// A stored SteamId of 0 matches any id: 0 against 456 loads, but 123 against 456 does not.
        /// Each successful call adds a new link, and Find returns the first link for a slot.
        /// </summary>
        public SlotSave LoadSlotSave(ESlots slot, ulong steamId)
        {           
            FileInfo slotSaveFileInfo = config.SlotSaveFileInfo(slot);

            try
            {
                object save = LoadSaveFile<SlotSave>(slotSaveFileInfo);

                if (save != null)
                {
                    SlotSave slotSave = (SlotSave)save;
                            
                    if (slotSave == null || (slotSave.SteamId != 0 && slotSave.SteamId != steamId))
                    {
                        return null;
                    }

                    var slotLink = new SlotSaveLink(slot, slotSave, slotSaveFileInfo);                              
                    slotSave.Invalidate();

                    slotsSave.Add(slotLink);

                    return slotSave;
                }
            }
            catch(Exception)
            {
                Debug.LogError("Unable to load slot " + slot.ToString());
            }

            return null;
        }

        /// <summary>
        /// Finds the link by reference, so a SlotSave not added through Load or Create is not
        /// written. A successful write also writes the game save.
        /// </summary>
        public void SaveSlotSave(SlotSave slotSave)
        {
            SlotSaveLink link = slotsSave.Find(x => x.SlotSave == slotSave);

            if (link != null)
            {                
                SaveSaveFile(slotSave, link.SlotSaveFileInfo);
                SaveGameSave();
            }
        }

        /// <summary>
        /// Replaces gameSave in memory only and writes nothing. It disposes and drops the slot
        /// saves, raises the created event and calls AnalyticsManager.FTUELoadingCompleted.
        /// </summary>
        private void CreateGameSave()
        {
            GameSave save = new GameSave();
            gameSave = save;
            ResetSlots();

            OnGameSaveCreatedEvent();

            AnalyticsManager.FTUELoadingCompleted();
        }

        private void ResetSlots()
        {
            foreach (var item in slotsSave)
            {
                if (item != null && item.SlotSave != null)
                {
                    item.SlotSave.Dispose();
                }
            }

            slotsSave.Clear();
        }

        /// <summary>
        /// Clears the handle cache and the static formatter. config and gameSave are left as they
        /// are.
        /// </summary>
        public override void Dispose()
        {
            gameSaveId = SaveId.Invalid;
            saveDirectory = null;
            binaryFormatter = null;

            saveHandleById.Clear();
            saveHandleById = null;

            base.Dispose();
        }

        #region Save Module

        /// <summary>
        /// Recursively deletes the handle's folder. A handle already cached in saveHandleById stays
        /// there with its Main still in memory.
        /// </summary>
        public void Delete(SaveId saveId)
        {
            DirectoryInfo directoryInfo = GetSaveHandleDirectory(saveId);
            if (directoryInfo.Exists)
                directoryInfo.Delete(true);
        }

        public ISaveHandle<MCASave> GetMCASaveHandle()
        {
            return GetSaveHandle<MCASave>(gameSaveId);
        }

        /// <summary>
        /// The first call for an id builds a SaveHandle, which creates the folder and the main
        /// file. Later calls return the cached handle. Asking for the same id with another K fails
        /// the cast: GetSaveHandle&lt;A&gt;(id) followed by GetSaveHandle&lt;B&gt;(id) throws
        /// InvalidCastException.
        /// </summary>
        public ISaveHandle<K> GetSaveHandle<K>(SaveId saveId) where K : new()
        {
            if (!saveHandleById.TryGetValue(saveId, out object value))
            {
                value = new SaveHandle<K>(GetSaveHandleDirectory(saveId));
                saveHandleById[saveId] = value;
            }

            return (ISaveHandle<K>)value;
        }

        private static bool FileExist(FileSystemInfo fileInfo) => fileInfo.Exists;

        /// <summary>
        /// Sets a fresh binder on the shared static formatter before each read, limiting the file
        /// to the types reachable from T's serialized fields.
        /// </summary>
        private static T LoadBinaryFile<T>(FileInfo fileInfo)
        {
            binaryFormatter.Binder = new SaveTypeBinder(typeof(T));
            using (FileStream fileStream = fileInfo.OpenRead())
                return (T)binaryFormatter.Deserialize(fileStream);
        }

        private static T LoadTextFile<T>(FileInfo fileInfo)
        {
            using (StreamReader reader = fileInfo.OpenText())
            {
                string saveContent = reader.ReadToEnd();
                return JsonUtility.FromJson<T>(saveContent);
            }
        }

        /// <summary>
        /// FileInfo.Create replaces any existing file before the formatter writes to it.
        /// </summary>
        private static void SaveBinaryFile(FileInfo fileInfo, object data)
        {
            using (FileStream fileStream = fileInfo.Create())
                binaryFormatter.Serialize(fileStream, data);
        }

        private static void SaveTextFile(FileInfo fileInfo, object data)
        {
            using (StreamWriter writer = fileInfo.CreateText())
                writer.Write(JsonUtility.ToJson(data, true));
        }

        /// <summary>
        /// Yields until the asset request finishes. gameSaveId comes from the config, and
        /// GetMCASaveHandle uses it.
        /// </summary>
        protected override IEnumerator Initialize_Internal()
        {
            configRequest = AssetBundleModule.GetAsset<SaveModuleConfig>(moduleConfigPath);
            yield return configRequest;
            config = configRequest.Asset;

            gameSaveId = configRequest.Asset.GameSaveId;
        }

        /// <summary>
        /// Each handle folder is named by saveId.ToString() under the Save folder.
        /// </summary>
        private DirectoryInfo GetSaveHandleDirectory(SaveId saveId)
        {
            return new DirectoryInfo(Path.Combine(saveDirectory.FullName, saveId.ToString()));
        }

        /// <summary>
        /// Fetches the spinner screen from IScreenModule on every call.
        /// </summary>
        private void ShowSpinner()
        {
            SaveSpinner saveSpinner = GameEngine.Module<IScreenModule>().GetScreen<SaveSpinner>
                (EScreen.SaveSpinner);
            saveSpinner.ShowSpinner();
        }

        /// <summary>
        /// Lets a binary file build only the types that the asked type's serialized fields hold, so
        /// a file replaced outside the game can't build any other type.
        /// </summary>
        private sealed class SaveTypeBinder : SerializationBinder
        {
            private readonly HashSet<Type> allowedTypes = new HashSet<Type>();

            public SaveTypeBinder(Type saveType) => Allow(saveType);

            /// <summary>
            /// Add returning false ends the recursion for a type already seen, so types that refer
            /// to themselves do not loop.
            /// </summary>
            private void Allow(Type type)
            {
                if (!allowedTypes.Add(type))
                    return;

                if (type.IsArray)
                    Allow(type.GetElementType());
                foreach (Type argument in type.GetGenericArguments())
                    Allow(argument);
                // Walks every base type with DeclaredOnly, so private fields declared in base
                // classes are included too.
                for (Type declaring = type; declaring != null; declaring = declaring.BaseType)
                {
                    foreach (FieldInfo field in declaring.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Skips NonSerialized fields, matching what BinaryFormatter leaves out.
                        if (!field.IsNotSerialized)
                            Allow(field.FieldType);
                    }
                }
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Combines the names from the stream into an assembly-qualified name. An unknown
                // or unlisted type throws, which stops Deserialize.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !allowedTypes.Contains(type))
                    throw new SerializationException("A save file can't hold " + typeName);

                return type;
            }
        }

        /// <summary>
        /// Owns one folder. The constructor creates the folder, writes a default K as JSON to
        /// "main" if that file is missing, then loads it into Main. SaveMain writes that same
        /// instance back. All other files the caller names are placed in the same folder.
        /// </summary>
        private sealed class SaveHandle<K> : ISaveHandle<K> where K : new()
        {
            private const string MainFileName = "main";

            private readonly DirectoryInfo directory;

            private readonly K mainSave;

            public K Main => mainSave;

            public bool Exists(string fileName) => FileExist(GetFileInfo(fileName));

            public SaveHandle(DirectoryInfo directory)
            {
                this.directory = directory;
                directory.Create();

                FileInfo mainFileInfo = GetFileInfo(MainFileName);
                if (!mainFileInfo.Exists)
                    SaveTextFile(MainFileName, new K());

                mainSave = LoadTextFile<K>(MainFileName);
            }

            /// <summary>
            /// These members share names with the outer static helpers, so the SaveModule prefix is
            /// needed to reach those helpers and not call themselves.
            /// </summary>
            public T LoadBinaryFile<T>(string fileName) => SaveModule.LoadBinaryFile<T>(GetFileInfo(fileName));

            public T LoadTextFile<T>(string fileName) => SaveModule.LoadTextFile<T>(GetFileInfo(fileName));

            public void SaveBinaryFile(string fileName, object data) => SaveModule.SaveBinaryFile(GetFileInfo(fileName), data);

            public void SaveMain() => SaveTextFile(MainFileName, mainSave);

            public void SaveTextFile(string fileName, object data) => SaveModule.SaveTextFile(GetFileInfo(fileName), data);

            private FileInfo GetFileInfo(string fileName) => new FileInfo(Path.Combine(directory.FullName, fileName));
        }

        /// <summary>
        /// Returns the value from config, which is set only after Initialize_Internal.
        /// </summary>
        public RateGameConfig GetRateGameConfig()
        {
            return config.RateGameConfig;
        }
        #endregion
    }
}
