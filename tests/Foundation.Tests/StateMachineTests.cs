/*
 * Tests of StateMachine, which keeps a list of entries in a JSON file under FullDirPath. Each add,
 * update or remove is written to the file, so a new instance with the same file name reads back
 * what earlier ones stored. A missing or corrupt file loads as an empty list. A read that fails
 * while the file is locked leaves the stored entries in place for the next write.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Printer.State.Implementation;
using Xunit;

namespace Foundation.Tests
{
    public class StateMachineTests
    {
        public class Entry
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public async Task EntriesAreAddedUpdatedReadBackAndRemovedInTheJsonFile()
        {
            var fileName = $"state-{Guid.NewGuid()}.json";
            var state = new StateMachine<Entry>(fileName, false);
            await state.AddStateEntryAsync(new Entry { Name = "a", Count = 1 });
            await state.AddStateEntryAsync(new Entry { Name = "b", Count = 2 });
            // The property selector and value set Count to 5 on the entry named "a".
            await state.UpdateStateEntryAsync(e => e.Name == "a", e => e.Count, 5);
            // Updating an entry that is not there adds it.
            await state.UpdateStateEntryAsync(e => e.Name == "c", new Entry { Name = "c", Count = 3 });
            await state.AddOrUpdateStateEntryAsync(e => e.Name == "b", new Entry { Name = "b", Count = 7 });

            // A new instance reads the file, showing the changes were written; entries keep their
            // insertion order.
            var reread = new StateMachine<Entry>(fileName);
            Assert.Equal(new[] { "a:5", "b:7", "c:3" }, reread.GetStateCollection().Select(e => $"{e.Name}:{e.Count}"));
            Assert.Equal(7, (await reread.GetState(e => e.Name == "b")).Count);

            await reread.RemoveStateEntryAsync(e => e.Name == "a");
            var third = new StateMachine<Entry>(fileName);
            Assert.Equal(new[] { "b", "c" }, (await third.GetStateCollectionAsync()).Select(e => e.Name));
            Assert.Contains("\"c\"", File.ReadAllText(Path.Combine(third.FullDirPath, fileName)));
        }

        [Fact]
        public async Task AMissingOrUnreadableFileLoadsAsAnEmptyCollection()
        {
            var fileName = $"state-{Guid.NewGuid()}.json";
            var state = new StateMachine<Entry>(fileName);
            Assert.Empty(await state.GetStateCollectionAsync());

            // Corrupts the file so the loads below fail to parse it.
            File.WriteAllText(Path.Combine(state.FullDirPath, fileName), "not json");
            Assert.Empty(new StateMachine<Entry>(fileName).GetStateCollection());
            Assert.Null(await new StateMachine<Entry>(fileName).GetState(e => true));
        }

        [Fact]
        public async Task AReadThatFailsWhileTheFileIsLockedDoesNotEraseTheStoredEntries()
        {
            var fileName = $"state-{Guid.NewGuid()}.json";
            await new StateMachine<Entry>(fileName, false).AddStateEntryAsync(new Entry { Name = "a" });

            var state = new StateMachine<Entry>(fileName, false);
            // FileShare.None locks the state machine out of the file, so its read fails and
            // GetState gives null.
            using (new FileStream(Path.Combine(state.FullDirPath, fileName), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.Null(await state.GetState(e => true));
            }
            // The failed read did not replace the stored list with an empty one, so this add lands
            // after "a".
            await state.AddStateEntryAsync(new Entry { Name = "b" });

            Assert.Equal(new[] { "a", "b" }, new StateMachine<Entry>(fileName, false).GetStateCollection().Select(e => e.Name));
        }

        [Fact]
        public async Task ACollectionSetBeforeAnyReadIsWrittenToANewFolder()
        {
            // The file name includes a new subfolder, which SetStateCollection creates when it
            // writes.
            var fileName = Path.Combine(Guid.NewGuid().ToString("N"), "state.json");
            await new StateMachine<Entry>(fileName, false).SetStateCollection(new[] { new Entry { Name = "a" } }.ToList());

            Assert.Equal("a", new StateMachine<Entry>(fileName).GetStateCollection().Single().Name);
        }
    }
}
