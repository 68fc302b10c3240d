using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Save;
using Xunit;

namespace Tests.Save
{
    /// <summary>
    /// A save handle of the game's ISaveModule, from the Player's start behind Steam: its binary files
    /// (BinaryFormatter, brought back by its package) are written and read back.
    /// </summary>
    public class SaveHandleTests : ShippedGame
    {
        [Fact]
        public void AHandleWritesABinaryFileAndReadsTheSameDataBack()
        {
            StartToTheMainMenu();
            ISaveHandle<MCASave> handle = GameEngine.Module<ISaveModule>().GetMCASaveHandle();
            var quests = new List<QuestId> { new QuestId("Quest_Tutorial"), new QuestId("Quest_01") };
            Assert.False(handle.Exists("quests"));

            handle.SaveBinaryFile("quests", quests);
            Assert.True(handle.Exists("quests"));
            List<QuestId> read = handle.LoadBinaryFile<List<QuestId>>("quests");
            Assert.NotSame(quests, read);
            Assert.Equal(quests, read);
            AssertNoError();
        }
    }
}
