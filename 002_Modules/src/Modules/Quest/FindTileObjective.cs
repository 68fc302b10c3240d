/*
 * Progression objective that counts created tiles matching the configured design and checks for
 * completion after each match.
 */
using System;
using Core.DataTypes;
using I2.Loc;
using Modules.Board;
using UnityEngine;

namespace Modules.Quest
{
    public class FindTileObjective : ProgressionObjective
    {
        [SerializeField, IdFromDatabase(typeof(TileDesignId))]
        private TileDesignId tileType;

        public TileDesignId TileType
        {
            get { return tileType; }
        }

        public override string Description
        {
            get
            {
                var localizedString = base.Description;
                // The base description has already replaced the item count tag, and this formats
                // the {0} placeholder with the real maximum. For example, with maxProgression 2,
                // "Find {0} rooms" becomes "Find 2 rooms".
                return string.Format(localizedString, maxProgression);
            }
        }


        public void UpdateObjective(TileCreated tileCreated, bool isStartingTile)
        {
            if (tileCreated.Id.Equals(tileType))
            {
                // The setter raises OnUpdateProgression before ValidateCompletion compares the
                // count against maxProgression.
                CurrentProgression++;

                ValidateCompletion();
            }
        }
    }
}
