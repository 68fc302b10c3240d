/*
 * Owns one HeroProgression per hero known to the entity module, keyed by the hero's EntityId. It
 * answers lookups and selection queries, and it keeps the number of selected heroes within the
 * player's unlocked slot count. It also writes all hero states into the selected slot save and
 * restores them when a slot save is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Database;
using Modules.Entity;

namespace Modules.Progression
{
    public class HeroesProgression : IHeroesProgression
    {
        /// <summary>
        /// Keys come from HeroConfigEntry.HeroId, not from the ids in the hero list, so lookups
        /// need the id that the config reports.
        /// </summary>
        private Dictionary<EntityId, HeroProgression> heroProgressions = new Dictionary<EntityId, HeroProgression>();

        public HeroesProgression()
        {
            // Builds a default progression for every hero as soon as the object is created, so the
            // entity module must already be available here.
            Reset();
        }

        private void Reset()
        {
            heroProgressions.Clear();

            var entityManager = GameEngine.Module<IEntityModule>();
            var heroList = entityManager.GetHeroList();

            foreach (var heroEntityId in heroList)
            {
                AddDefaultProgression(heroEntityId);
            }
        }

        private void AddDefaultProgression(EntityId hero)
        {
            var entityManager = GameEngine.Module<IEntityModule>();
            var heroEntry = entityManager.GetHeroConfig(hero);

            var heroProgression = new HeroProgression(heroEntry.UnlockedByDefault, heroEntry.HeroSpells, CanSelectHero);
            // Dictionary.Add throws if two hero configs report the same HeroId.
            heroProgressions.Add(heroEntry.HeroId, heroProgression);
        }

        public IHeroPowerConfiguration GetHeroPowerConfiguration(EntityId heroId)
        {
            // An unknown id throws KeyNotFoundException instead of returning null; the same
            // applies to GetHeroProgression.
            return heroProgressions[heroId].HeroPowerConfiguration;
        }

        public IHeroProgression GetHeroProgression(EntityId heroId)
        {
            return heroProgressions[heroId];
        }

        /// <summary>
        /// If more heroes are selected than the unlocked slot count allows, every selection is
        /// cleared, not just the excess. For example, 3 selected heroes with 2 slots leaves 0
        /// selected.
        /// </summary>
        public void ValidateHeroSelection()
        {
            var slotCount = GameEngine.Module<IProgressionModule>().PlayerProgression.GetUnlockedSlotCount();

            if (GetSelectedHeroId().Count > slotCount)
            {
                UpdateHeroSelection(id => false);
            }
        }

        private void UpdateHeroSelection(Func<EntityId, bool> isSelected)
        {
            // Goes through the progression module's HeroesProgression, so every EHero except None
            // must map through HeroUtil to a hero registered there, or the lookup throws.
            var heroesProgression = GameEngine.Module<IProgressionModule>().HeroesProgression;
            var heroIdentifierList = Enum.GetValues(typeof(EHero));
            foreach (EHero hero in heroIdentifierList)
            {
                if (hero == EHero.None) continue;

                var heroId = HeroUtil.GetEntityId(hero);
                // Forced toggling skips the lock and slot checks, so locked heroes are deselected
                // as well.
                heroesProgression.GetHeroProgression(heroId).ToggleHeroSelection(isSelected(heroId), true);
            }
        }

        public List<EntityId> GetSelectedHeroId()
        {
            return heroProgressions.Where(h => h.Value.IsSelected).Select(h => h.Key).ToList();
        }

        public List<EHero> GetSelectedHero()
        {
            var entityManager = GameEngine.Module<IEntityModule>();

            var selectedHero = GetSelectedHeroId();
            return selectedHero.Select(s => entityManager.GetHeroEnum(s)).ToList();
        }

        public int GetUnlockedHeroCount()
        {
            return heroProgressions.Sum(h => h.Value.IsUnlocked ? 1 : 0);
        }

        /// <summary>
        /// Example: 1 selected hero and 2 unlocked slots gives true; 2 selected heroes gives false.
        /// </summary>
        public bool CanSelectHero()
        {
            var selectedHeroCount = heroProgressions.Count(h => h.Value.IsSelected);
            var selectableHeroCount = GameEngine.Module<IProgressionModule>().PlayerProgression.GetUnlockedSlotCount();

            return selectedHeroCount < selectableHeroCount;
        }

        /// <summary>
        /// Saves the progression data
        /// </summary>
        public void SaveProgression()
        {
            var saveModule = GameEngine.Module<ISaveModule>();
            var selectedSave = saveModule.GetSelectedSlotSave();
            if (selectedSave != null)
            {
                selectedSave.HeroesProgressionSave.SaveProgression(heroProgressions);
            }
            // The write-out is requested even when no selected slot save exists and nothing was
            // copied.
            saveModule.SaveSelectedSlotSave();
        }

        public void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave)
        {
            // Starts from fresh defaults so that heroes not present in the save still get an
            // entry.
            Reset();
            var heroesProgreesionSave = slotSave.HeroesProgressionSave;

            foreach (var heroProgress in heroProgressions)
            {
                var saveHeroProgress = heroesProgreesionSave.GetHeroProgressionSave(heroProgress.Key);
                if (saveHeroProgress != null)
                {
                    heroProgress.Value.LoadProgression(saveHeroProgress);
                }
                else
                {
                    // Heroes missing from the save also have their selection cleared and their
                    // unlock state set back to the default.
                    heroProgress.Value.ApplyDefaultSettings();
                }
            }
        }
    }
}
