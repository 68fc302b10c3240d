/*
 * Holds save settings and works out where save files live on disk. The save directory is built
 * once from the folder above the data path plus the sub-directory, cached, and reused by the
 * lookups for the main save file and each slot file. The main file info is cached as well, so
 * later edits to the serialized names don't change an already resolved path. IsEncrypted and
 * IsBinary return fixed answers.
 */
using Core.DataTypes;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Modules.Save
{
    public class SaveModuleConfig : ScriptableObject
    {

        [SerializeField] private SaveId gameSaveId;
        [SerializeField] private List<SaveId> saveSlotId;
        [SerializeField] private RateGameConfig rateGameConfig;
        [SerializeField] private string saveSubDirectory = "Save";
        [SerializeField] private string gameSaveFileName = "main.save";
        [SerializeField] private string slotSaveFileName = "slot_{0}.save";
        public SaveId GameSaveId => gameSaveId;
        public string SaveSubDirectory => saveSubDirectory;
        public string GameSaveFileName => gameSaveFileName;

        private DirectoryInfo gameSaveDirectoryInfoCache = null;
        private FileInfo gameSaveFileInfoCache = null;

        public bool IsEncrypted()
        {
            return false;
        }
        public bool IsBinary()
        {
            return true;
        }

        public RateGameConfig RateGameConfig => rateGameConfig;
                     
        public DirectoryInfo GameSaveDirectoryInfo
        {
            get
            {
                // Computed on first access only, so the result depends on the Steam state at that
                // moment.
                if(gameSaveDirectoryInfoCache == null)
                {
                    string directoryPath = Application.persistentDataPath;
                    // Application.dataPath + "/.." puts saves one level above the data folder.
                    // Without an initialized Steam session the current process is killed rather
                    // than the persistentDataPath default being used.
                    if (SteamManager.Initialized)
                    {
                        directoryPath = Application.dataPath + "/..";
                    }
                    else
                    {
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    }

                    string gameSaveDirectoryInfoPath = Path.Combine(directoryPath, SaveSubDirectory);
                    gameSaveDirectoryInfoCache = new DirectoryInfo(gameSaveDirectoryInfoPath);
                }

                return gameSaveDirectoryInfoCache;
            }
        }      

        public FileInfo GameSaveFileInfo
        {
            get
            {
                if(gameSaveFileInfoCache == null)
                {
                    DirectoryInfo gameSaveDirectoryInfo = GameSaveDirectoryInfo;
                    string gameSaveFileInfoPath = Path.Combine(gameSaveDirectoryInfo.FullName, GameSaveFileName);
                    gameSaveFileInfoCache = new FileInfo(gameSaveFileInfoPath);
                }      

                return gameSaveFileInfoCache;
            }
        }

        /// <summary>
        /// Not cached, so each call builds a new FileInfo. The "{0}" placeholder is replaced by the
        /// enum member's name through string.Replace, not string.Format, so with the default
        /// pattern a member named A gives "slot_A.save".
        /// </summary>
        public FileInfo SlotSaveFileInfo(ESlots slot)
        {
            DirectoryInfo gameSaveDirectoryInfo = GameSaveDirectoryInfo;
            string slotFileName = slotSaveFileName.Replace("{0}", slot.ToString());
            FileInfo slotSaveFileInfo = new FileInfo(Path.Combine(gameSaveDirectoryInfo.FullName, slotFileName));

            return slotSaveFileInfo;
        }
    }
}
