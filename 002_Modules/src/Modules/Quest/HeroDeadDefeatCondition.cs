/*
 * Concrete defeat condition component that a quest's defeat list can hold.
 */
using System;

namespace Modules.Quest
{
    public class HeroDeadDefeatCondition : DefeatCondition
    {
        public override void CheckResolution()
        {
            throw new NotImplementedException();
        }
    }
}
