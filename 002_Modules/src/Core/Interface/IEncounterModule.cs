/*
 * Sets up encounters for an adventure and difficulty as a coroutine, then draws a random encounter
 * or fetches a specific one for the current hero.
 */
using Core.DataTypes;
using Core.Enum;
using Modules.Character;
using Modules.Encounter;
using Modules.Quest;

namespace Core.Interface
{
    public interface IEncounterModule : IBaseModule, System.IDisposable
    {
        System.Collections.IEnumerator SetupEncounters(AdventureSetup setup, EDifficulty difficulty);

        IEncounterRequest DrawEncounter(BaseHero currentHero);
        
        IEncounterRequest GetEncounterRequest(EncounterId encounterId, BaseHero currentHero);
        
        void DisposeEncounters();
    }

    /// <summary>
    /// Can be yielded in a coroutine until Complete is true, after which encounter is read.
    /// </summary>
    public interface IEncounterRequest : System.Collections.IEnumerator
    {
        IEncounter encounter { get; }

        bool Complete { get; }
    }
}
