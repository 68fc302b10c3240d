/*
 * Contract over the progression of every hero, looked up by EntityId. It gives per-hero
 * progression and power configuration, the selected heroes as entity ids or EHero values, and the
 * unlocked count. It also validates selection, answers whether a hero can be selected, saves, and
 * takes a loaded slot save.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;

namespace Modules.Progression
{
	public interface IHeroesProgression
	{
		IHeroPowerConfiguration GetHeroPowerConfiguration(EntityId heroId);
		IHeroProgression GetHeroProgression(EntityId heroId);
		void ValidateHeroSelection();
		List<EntityId> GetSelectedHeroId();
		List<EHero> GetSelectedHero();
		int GetUnlockedHeroCount();
		bool CanSelectHero();

		void SaveProgression();
        void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave);
	}
}
