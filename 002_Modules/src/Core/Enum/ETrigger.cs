/*
 * Trigger kinds with explicit values 0 to 7, where None is 0.
 */
namespace Core.Enum {
    public enum ETrigger {
        None = 0,
        TileSpawned = 1,
        ObjectiveComplete = 2,
        QuestBegin = 3,
        QuestEnd = 4,
        VillainSpawned = 5,
        BackToMap = 6,
        VillainDie = 7,
    }
}
