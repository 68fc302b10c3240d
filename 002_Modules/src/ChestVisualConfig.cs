/*
 * Maps each chest rarity to its visuals: a small sprite, a high-resolution sprite and a prefab
 * asset path, all edited as a serialized list on a Unity asset. Each getter scans that list for
 * the first entry whose rarity matches and returns one field of it.
 */
using System;
using System.Collections.Generic;
using Core.Enum;
using Torrotor.Framework.AssetBundle;
using UnityEngine;


public class ChestVisualConfig : ScriptableObject
{
    [Serializable]
    private class ChestConfig
    {
        [SerializeField]
        private ERarity rarity;

        [SerializeField]
        private Sprite sprite;

        [SerializeField]
        private AssetPath prefabAssetPath;

        [SerializeField]
        private Sprite highResSprite;

        public ERarity Rarity
        {
            get { return this.rarity; }
        }

        public Sprite Sprite
        {
            get { return this.sprite; }
        }

        public Sprite HighResSprite
        {
            get { return this.highResSprite; }
        }

        public AssetPath PrefabAssetPath
        {
            get { return this.prefabAssetPath; }
        }
    }

    [SerializeField]
    private List<ChestConfig> chestConfig;

    public Sprite GetChestSprite(ERarity chestRarity)
    {
        // Find returns null when no entry has this rarity, so reading the property below then
        // throws; if two entries share a rarity, the earlier one in the list wins.
        ChestConfig config = this.chestConfig.Find(x => x.Rarity == chestRarity);
        return config.Sprite;
    }

    public Sprite GetHighResChestSprite(ERarity chestRarity)
    {
        ChestConfig config = this.chestConfig.Find(x => x.Rarity == chestRarity);
        return config.HighResSprite;
    }

    public IAssetPath GetChestPrefabAssetPath(ERarity chestRarity)
	{
        ChestConfig config = this.chestConfig.Find(x => x.Rarity == chestRarity);
        return config.PrefabAssetPath;
    }
}
