using Torrotor.Framework.AssetBundle;
using Core.Interface;
using UnityEngine;

namespace Modules.SpellCard
{
	/// <summary>
	/// Enumerator that loads a spell card prefab: MoveNext returns true while loading, then sets
	/// spellCard, with its Source set to the given entity, and Complete.
	/// </summary>
	public class SpellCardRequest : ISpellCardRequest
	{
		private AssetPath path;
		private IEntity source;
		private IAssetRequest<GameObject> request;

		public SpellCardRequest(AssetPath path, IEntity source)
		{
			this.path = path;
			this.source = source;
		}

		public ISpellCard spellCard { get; private set; }
		public bool Complete { get; private set; }

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			if (Complete)
			{
				return false;
			}

			if (request == null)
			{
				request = GameEngine.AssetBundleModule.GetAsset<GameObject>(path);
			}

			if (request.MoveNext())
			{
				return true;
			}

			spellCard = request.Asset.GetComponent<BaseSpellCard>();
			spellCard.Source = source;
			Complete = true;
			return false;
		}

		public void Reset() { }

		/// <summary>
		/// Calling this before the first MoveNext leaves request null and throws.
		/// </summary>
		public void Dispose()
		{
			request.Unload();
		}
	}
}
