/*
 * Loads sprite icons by IconId through asset requests.
 */
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using UnityEngine;

namespace Core.Interface
{
    public interface IIconModule : IBaseModule, System.IDisposable
	{
		IAssetRequest<Sprite> GetIcon(IconId id);
	}
}
