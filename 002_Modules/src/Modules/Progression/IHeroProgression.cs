/*
 * Contract for one hero's progression: its power configuration, its unlock and selection state,
 * and methods to select or deselect it, with an optional forced select, and to unlock it.
 */
using Core.DataTypes;

namespace Modules.Progression
{
	public interface IHeroProgression
	{
		IHeroPowerConfiguration HeroPowerConfiguration { get; }
		bool IsUnlocked { get; }
		bool IsSelected { get; }

		void ToggleHeroSelection(bool isSelected, bool forceSelect = false);

		void UnlockHero();
	}
}
