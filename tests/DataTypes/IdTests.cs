/*
 * Checks that an EntityId keeps its equality and hashing through a JsonUtility round trip, by
 * using the read-back id as a key in a WeightSystem and in a Dictionary.
 */
using System;
using System.Collections.Generic;
using Core.DataTypes;
using UnityEngine;
using Util.Weight;
using Xunit;

namespace Tests.DataTypes
{
    public class IdTests
    {
        [Serializable]
        public class Holder
        {
            /// <summary>
            /// A public field of a [Serializable] class, so JsonUtility writes and reads it.
            /// </summary>
            public EntityId monster;
        }

        [Fact]
        public void WeightedDrawKeysMonstersById_AlsoAfterAJsonRoundTrip()
        {
            string json = JsonUtility.ToJson(new Holder { monster = new EntityId("goblin") });
            EntityId readBack = JsonUtility.FromJson<Holder>(json).monster;

            WeightSystem<EntityId> draw = new WeightSystem<EntityId>(0f, -1f, false);
            draw.Init(new[] { new WeightSystem<EntityId>.WeightData(new EntityId("goblin"), 1f) }, null);

            // An id already present is ignored, an equal one is removed.
            draw.AddEntry(readBack, 1f);
            Assert.Equal(1, draw.GetEntryCount());
            draw.RemoveEntry(readBack);
            Assert.Equal(0, draw.GetEntryCount());

            // A fresh key built from the same string finds the read-back id, and a different
            // string does not.
            Dictionary<EntityId, int> countById = new Dictionary<EntityId, int> { { new EntityId("goblin"), 1 } };
            Assert.True(countById.ContainsKey(readBack));
            Assert.False(countById.ContainsKey(new EntityId("orc")));
        }
    }
}
