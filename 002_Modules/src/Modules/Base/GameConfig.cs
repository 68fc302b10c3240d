/*
 * A ScriptableObject asset that holds the AssetPath of the configuration for each game module and
 * for the databases holder, plus one API key string. Every value is set in the inspector on a
 * private serialized field and read through a getter-only property, so this class offers no way to
 * change them at run time. The paths have the same AssetPath type that BaseModule's constructor
 * takes as its module configuration path.
 */
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Modules.Base
{
    /// <summary>
    /// The class is sealed, so another module path is added here as a private field with a getter
    /// rather than in a subclass.
    /// </summary>
    public sealed class GameConfig : ScriptableObject
    {
        /// <summary>
        /// SerializeField makes Unity store these private fields in the asset. Renaming a field
        /// therefore loses the value already saved under the old name unless it is migrated.
        /// </summary>
        [SerializeField]
        private AssetPath screenModuleConfig;
        [SerializeField]
        private AssetPath vfxModuleConfig;
        [SerializeField]
        private AssetPath cheatModuleConfig;
        [SerializeField]
        private AssetPath soundModuleConfig;
        [SerializeField]
        private AssetPath inventoryModuleConfig;
        [SerializeField]
        private AssetPath saveModuleConfig;
        [SerializeField]
        private AssetPath gameSessionModuleConfig;
        [SerializeField]
        private AssetPath achievementModuleConfig;
        [SerializeField]
        private AssetPath boardModuleConfig;
        [SerializeField]
        private AssetPath iconModuleConfig;
        [SerializeField]
        private AssetPath entityModuleConfig;
        /// <summary>
        /// Unlike its neighbours, this path belongs to the databases holder rather than to a
        /// module.
        /// </summary>
        [SerializeField]
        private AssetPath databasesHolderConfig;
        [SerializeField]
        private AssetPath gamePhasesModuleConfig;
        [SerializeField]
        private AssetPath cameraModuleConfig;
        [SerializeField]
        private AssetPath encounterModuleConfig;
        [SerializeField]
        private AssetPath inputModuleConfig;
        [SerializeField]
        private AssetPath inputTranslationsModuleConfig;
        [SerializeField]
        private AssetPath rewardModuleConfig;
        [SerializeField]
        private AssetPath progressionModuleConfig;
        [SerializeField]
        private AssetPath armoryModuleConfig;
        [SerializeField]
        private AssetPath ambienceModuleConfig;
        [SerializeField]
        private AssetPath tutorialModuleConfig;

        /// <summary>
        /// Serialized like the paths; the getter returns whatever string the asset stores.
        /// </summary>
        [SerializeField]
        private string redShellApiKey = string.Empty;


        /// <summary>
        /// Each property below only returns its field. Their order differs from the field order,
        /// which has no effect on behaviour.
        /// </summary>
        public string RedShellApiKey { get { return redShellApiKey; } }
        /// <summary>
        /// The getters do no checking: a path never set in the inspector comes back as whatever
        /// Unity serialized for that field.
        /// </summary>
        public AssetPath ScreenModuleConfig {
            get
            {
                return screenModuleConfig;
            }
        }
        public AssetPath VfxModuleConfig {
            get
            {
                return vfxModuleConfig;
            }
        }
        public AssetPath CheatModuleConfig {
            get
            {
                return cheatModuleConfig;
            }
        }
        public AssetPath SoundModuleConfig {
            get
            {
                return soundModuleConfig;
            }
        }
        public AssetPath InventoryModuleConfig {
            get
            {
                return inventoryModuleConfig;
            }
        }
        public AssetPath SaveModuleConfig {
            get
            {
                return saveModuleConfig;
            }
        }
        public AssetPath GameSessionModuleConfig {
            get
            {
                return gameSessionModuleConfig;
            }
        }
        public AssetPath AchievementModuleConfig {
            get
            {
                return achievementModuleConfig;
            }
        }
        public AssetPath AmbienceModuleConfig {
            get
            {
                return ambienceModuleConfig;
            }
        }
        public AssetPath IconModuleConfig {
            get
            {
                return iconModuleConfig;
            }
        }
        public AssetPath BoardModuleConfig {
            get
            {
                return boardModuleConfig;
            }
        }
        public AssetPath EntityModuleConfig {
            get
            {
                return entityModuleConfig;
            }
        }
        public AssetPath DatabasesHolderConfig {
            get
            {
                return databasesHolderConfig;
            }
        }
        public AssetPath GamePhasesModuleConfig {
            get
            {
                return gamePhasesModuleConfig;
            }
        }
        public AssetPath CameraModuleConfig {
            get
            {
                return cameraModuleConfig;
            }
        }
        public AssetPath EncounterModuleConfig {
            get
            {
                return encounterModuleConfig;
            }
        }
        public AssetPath InputModuleConfig {
            get
            {
                return inputModuleConfig;
            }
        }
        public AssetPath InputTranslationsModuleConfig {
            get
            {
                return inputTranslationsModuleConfig;
            }
        }
        public AssetPath RewardModuleConfig {
            get
            {
                return rewardModuleConfig;
            }
        }
        public AssetPath ProgressionModuleConfig {
            get {
                return progressionModuleConfig;
            }
        }
        public AssetPath ArmoryModuleConfig {
            get {
                return armoryModuleConfig;
            }
        }

        public AssetPath TutorialModuleConfig {
            get
            {
                return tutorialModuleConfig;
            }
        }
    }
}
