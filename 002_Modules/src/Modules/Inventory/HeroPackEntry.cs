using Core.DataTypes;
using UnityEngine;

namespace Modules.Inventory
{
    /// <summary>
    /// One hero pack: a store DLC, what the unlock popup shows of it and the bonus it grants.
    /// </summary>
    [System.Serializable]
    public class HeroPackEntry
    {
        [SerializeField] private GenericId packId;

        /// <summary>
        /// The store's app id of the DLC; owning it is owning the pack.
        /// </summary>
        [SerializeField] private uint steamAppId;

        [SerializeField] [IdFromDatabase(typeof(IconId))] private IconId packImage;

        [SerializeField] [LocId] private string packName;

        [SerializeField] [LocId] private string packDescription;

        /// <summary>
        /// What the bonus adds; each pack's users read it as a percent or a flat amount.
        /// </summary>
        [SerializeField] private int packBonusValue;

        [SerializeField] private string analyticPackId;

        [SerializeField] private string analyticPackBonusId;

        public GenericId PackId { get { return packId; } }
        public uint SteamAppId { get { return steamAppId; } }
        public IconId PackImage { get { return packImage; } }
        public string PackName { get { return packName; } }
        public string PackDescription { get { return packDescription; } }
        public int PackBonusValue { get { return packBonusValue; } }
        public string AnalyticPackId { get { return analyticPackId; } }
        public string AnalyticPackBonusId { get { return analyticPackBonusId; } }
    }
}
