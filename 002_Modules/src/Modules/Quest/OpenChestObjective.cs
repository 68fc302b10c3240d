/*
 * Progression objective that adds one and checks completion for every chest reported, whatever
 * entity is passed. Its description fills {0} with the real maximum.
 */
using Core.Interface;

namespace Modules.Quest
{
    public class OpenChestObjective : ProgressionObjective
    {
        public override string Description
        {
            get
            {
                var localizedString = base.Description;
                return string.Format(localizedString, maxProgression);
            }
        }
        

        public void UpdateObjective(IEntity chestEntity)
        {
            CurrentProgression++;
            ValidateCompletion();
        }
    }
}
