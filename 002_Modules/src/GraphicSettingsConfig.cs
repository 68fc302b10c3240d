using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset holding the quality presets offered to the player, each pairing an own ID and a display
/// name key with a Unity quality level.
/// </summary>
public class GraphicSettingsConfig : ScriptableObject {

    [SerializeField]
    private List<QualityLevel> qualityLevels = new List<QualityLevel>();

    public List<QualityLevel> QualityLevels => qualityLevels;

    [Serializable]
    public class QualityLevel {
        [SerializeField]
        private string id;

        [SerializeField]
        private int indexInQualitySettings;

		[SerializeField]
		[LocId]
		private string levelLocId;

		/// <summary>
		/// The ID of the quality level. This is our own ID, this has nothing to do with Unity.
		/// </summary>
		public string Id => id;
        
		/// <summary>
		/// The index of the quality level in Unity's QualitySettings list.
		/// </summary>
		public int IndexInQualitySettings => indexInQualitySettings;
		
		public string LevelLocId => levelLocId;
    }
}
