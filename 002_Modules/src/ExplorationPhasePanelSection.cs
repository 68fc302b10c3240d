/*
 * Shows which of three indicators applies after exploration: nothing found, a normal tile, or a
 * hard tile. The indicators are driven by ExplorationPhase events, which callers subscribe to and
 * unsubscribe from through the Register and Unregister methods. Init hides all three.
 */
using Modules.Board;
using Modules.GamePhases;
using UnityEngine;

public class ExplorationPhasePanelSection : PhasePanelSection
{
	[SerializeField]
	private GameObject noDiscoveryObject; //gameobject displayed if no tile was discovered

	[SerializeField]
	private GameObject normalTileObject; //gameobject displayed if normal tile was discovered

	[SerializeField]
	private GameObject hardTileObject; //gameobject displayed if hard tile was discovered

	public void RegisterExplorationPhaseTileCreated(ExplorationPhase explorationPhase)
	{
		explorationPhase.OnTileDiscoveredEvent += this.OnTileDiscoveredEvent;
		explorationPhase.OnNoTileDiscoveredEvent += this.OnNoTileDiscoveredEvent;
	}

	public void UnregisterExplorationPhaseTileCreated(ExplorationPhase explorationPhase)
	{
		explorationPhase.OnTileDiscoveredEvent -= this.OnTileDiscoveredEvent;
		explorationPhase.OnNoTileDiscoveredEvent -= this.OnNoTileDiscoveredEvent;
	}

	public void Init()
	{
		this.Clear();
	}

	protected override void Clear()
	{
		this.hardTileObject.SetActive(false);
		this.normalTileObject.SetActive(false);
		this.noDiscoveryObject.SetActive(false);
	}

	private void OnNoTileDiscoveredEvent()
	{
		this.noDiscoveryObject.SetActive(true);
	}

	/// <summary>
	/// Reads the difficulty from the phases module, so LastCreatedTiles must already hold the
	/// discovered tile when the event fires. Difficulties other than Hard and Normal show no
	/// indicator.
	/// </summary>
	private void OnTileDiscoveredEvent()
	{
		this.noDiscoveryObject.SetActive(false);
		switch (GameEngine.Module<IGamePhasesModule>().LastCreatedTiles.Difficulty)
		{
			case ETileDifficulty.Hard:
				this.hardTileObject.SetActive(true);
				break;
			case ETileDifficulty.Normal:
				this.normalTileObject.SetActive(true);
				break;
		}
	}
}
