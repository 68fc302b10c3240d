/*
 * Entity kinds. None is -1, so Wall takes 0 and the rest count up in order to EncounterFakeEntity
 * = 13. Note that default(EEntityType) is Wall, not None.
 */
namespace Core.Enum
{
    public enum EEntityType
    {
        None = -1,
        Wall,
        Hole,
        Hero,
        Monster,
        Villain,
        Trap,
        MonsterSpawner,
        Marker,
        HeroSpawner,
        Ambush,
        Chest,
        InteractableQuestItem,
        SleepyStoneJuggernaut,
        EncounterFakeEntity
    }
}
