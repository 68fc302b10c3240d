/*
 * Key type: QuestIds built from the same string are equal.
 */
using System;

namespace Core.DataTypes
{
    [Serializable]
    public class QuestId : Id<QuestId>
    {
        public QuestId(string id) : base(id) {}
    }
}
