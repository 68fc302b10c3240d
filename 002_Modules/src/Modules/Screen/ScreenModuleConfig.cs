using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using Core.Enum;
using UnityEngine;

namespace Modules.Screen
{
    /// <summary>
    /// Asset read by ScreenModule: the prefab of each screen, the screens of each state, the state
    /// entered first, the screens kept shown in every state, and the tooltip, font and cursor
    /// configs.
    /// </summary>
    public class ScreenModuleConfig : ScriptableObject
    {
        [SerializeField]
        private List<ScreenEntry> screens;
        [SerializeField]
        private List<ScreenStateEntry> states;
        [SerializeField]
        private EScreenState baseState = EScreenState.MainMenu;
        [SerializeField]
        private List<EScreen> permanentScreens;
        [SerializeField]
        private ToolTipConfig toolTipConfig;
        [SerializeField]
        private FontSwitchingConfig fontSwitchingConfig;
        [SerializeField]
        private CursorSwitchSystemConfig cursorSwitchSystemConfig;

        public EScreenState BaseState => baseState;
        public List<EScreen> PermanentScreens => permanentScreens;
        public ToolTipConfig ToolTipConfig => toolTipConfig;
        public FontSwitchingConfig FontSwitchingConfig => fontSwitchingConfig;
        public CursorSwitchSystemConfig CursorSwitchSystemConfig => cursorSwitchSystemConfig;

        /// <summary>
        /// A screen with no entry throws, because it has no prefab to load.
        /// </summary>
        public AssetPath GetScreenPath(EScreen screen)
        {
            return screens.Find(s => s.Screen == screen).Prefab;
        }

        /// <summary>
        /// A state with no entry shows no screen.
        /// </summary>
        public List<EScreen> GetStateScreens(EScreenState state)
        {
            ScreenStateEntry entry = states.Find(s => s.State == state);
            return entry != null ? entry.Screens : new List<EScreen>();
        }
    }

    [System.Serializable]
    public class ScreenEntry
    {
        [SerializeField]
        private EScreen screen;
        [SerializeField]
        private AssetPath prefab;

        public EScreen Screen => screen;
        public AssetPath Prefab => prefab;
    }

    [System.Serializable]
    public class ScreenStateEntry
    {
        [SerializeField]
        private EScreenState state;
        [SerializeField]
        private List<EScreen> screens;

        public EScreenState State => state;
        public List<EScreen> Screens => screens;
    }
}
