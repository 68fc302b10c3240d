/*
 * Icon lookup module. Its initialization coroutine loads the config asset, then the icon database
 * the config points to, and builds a table from IconId to asset path. GetIcon then starts a Sprite
 * load for a given id, and the caller waits on the returned request.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using UnityEngine.UI;

namespace Modules.Icons
{
	using Core.Interface;
    using Core.DataTypes;

    public class IconModule : BaseModule, IIconModule
	{
		private IconModuleConfig config;

		private IconDatabase database;

		private IAssetRequest<IconModuleConfig> configRequest;

        private IAssetRequest<IconDatabase> databaseRequest;

	    private Dictionary<IconId, AssetPath> icons;

		public IconModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
		{

		}

	    protected override IEnumerator Initialize_Internal()
		{
			configRequest = AssetBundleModule.GetAsset<IconModuleConfig>(moduleConfigPath);

			// Yielding the request waits until the config asset has loaded. The database load
			// needs the path held in that config, so the two loads run in sequence.
			yield return configRequest;

			config = configRequest.Asset;

			databaseRequest = AssetBundleModule.GetAsset<IconDatabase>(config.IconDatabase);

			yield return databaseRequest;

			database = databaseRequest.Asset;

		    // ToDictionary throws if two entries produce equal IconId keys.
		    icons = database.Icons.ToDictionary(e => new IconId(e.Id), e => e.IconPath);
		}

        public IAssetRequest<Sprite> GetIcon(IconId id)
        {
            // An id missing from the table throws KeyNotFoundException. A call made before
            // initialization finishes finds icons still null.
            return AssetBundleModule.GetAsset<Sprite>(icons[id]);
        }
	}
}
