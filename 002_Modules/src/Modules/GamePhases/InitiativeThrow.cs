/*
 * Holds an entity with its initiative, rolled once from the entity's dice at creation;
 * SetInitiative can overwrite it later.
 */
using Core.Interface;

namespace Modules.GamePhases
{
    public class InitiativeThrow
    {
        public InitiativeThrow(IEntity entity)
        {
            Initiative = entity.Dice.Roll(true);
            Entity = entity;
        }

        public int Initiative { get; private set; }
        public IEntity Entity { get; private set; }

        public void SetInitiative(int initiative)
        {
            Initiative = initiative;
        }
    }
}
