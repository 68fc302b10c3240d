/*
 * Quest data request that can be yielded until Complete and then disposed.
 */
using System.Collections;
using Modules.Quest;

namespace Core.Interface
{
    public interface IQuestRequest : IEnumerator
    {
        QuestData questData { get; }

        bool Complete { get; }
        void Dispose();
    }
}
