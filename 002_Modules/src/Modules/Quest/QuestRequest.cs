/*
 * Enumerator that loads a quest prefab from asset bundles step by step and exposes its QuestData
 * once loading ends.
 */
using System.Collections;
using Torrotor.Framework.AssetBundle;
using Core.Interface;
using UnityEngine;

namespace Modules.Quest
{
	/// <summary>
	/// Wrapper for IAssetRequest<GameObject/> that gets the QuestData of the loaded GameObject.
	/// </summary>
	public class QuestRequest : IQuestRequest, IEnumerator
	{
		public QuestData questData { get; private set; }

		AssetPath path;
		IAssetRequest<GameObject> request;
		public bool Complete { get; private set; }
		public object Current => null;

		public QuestRequest(AssetPath path)
		{
			this.path = path;
		}

		/// <summary>
		/// The asset request starts on the first call; true is returned while it is still loading,
		/// after which QuestData is read, Complete is set and every later call returns false.
		/// </summary>
		public bool MoveNext()
		{
			if (Complete)
				return false;

			if (request == null)
				request = GameEngine.AssetBundleModule.GetAsset<GameObject>(path);

			if (request.MoveNext())
				return true;

			questData = request.Asset.GetComponent<QuestData>();
			Complete = true;

			return false;
		}

		public void Reset()
		{
			
		}

		public void Dispose()
		{
			request.Unload();
		}
	}

}
