/*
 * Drives TagBufferService and TriggeredTagBufferService directly with BufferTag reads, recording
 * their events in concurrent queues or captured fields. A read first lands in staging and moves
 * into the buffer once the tag has been read across EnterBufferPeriod, subject to MinRssi and
 * BufferSize. Stale tags leave, and count events fire, without any further call, so those checks
 * poll with TestSupport.WaitFor. Each test stops its service in finally so that this background
 * work ends with the test.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Melvetor.Squid.Hardware.Model;
using Melvetor.Squid.Hardware.Services;
using Xunit;

namespace Hardware.Tests
{
    public class TagBufferTests
    {
        /// <summary>
        /// BufferCheckPeriod is fixed at 50 ms so that stale removal is seen promptly. One staleMs
        /// value sets both staleness periods, so a test tunes them together.
        /// </summary>
        private static TagBufferSettings Settings(int enterMs, int staleMs = 300)
        {
            return new TagBufferSettings
            {
                EnterBufferPeriod = TimeSpan.FromMilliseconds(enterMs),
                BufferCheckPeriod = TimeSpan.FromMilliseconds(50),
                StaleBufferTagPeriod = TimeSpan.FromMilliseconds(staleMs),
                StaleStagingTagPeriod = TimeSpan.FromMilliseconds(staleMs)
            };
        }

        [Fact]
        public async Task TagBuffer_StagesThenBuffersThenRemovesStaleTags_WithEvents()
        {
            // Enter at 200 ms and go stale at 1500 ms. The stale period is long enough that T1
            // survives the 250 ms wait and the reads after it.
            var buffer = new TagBufferService<BufferTag>(TestSupport.NewLog(), Settings(200, 1500));
            var log = new ConcurrentQueue<string>();
            buffer.TagAddedToBufferEvent += (s, e) => log.Enqueue("added " + e.Tag.TagNumber);
            buffer.TagUpdated += (s, e) => log.Enqueue("updated " + e.Tag.TagNumber);
            buffer.TagRemovedFromBufferEvent += (s, e) => log.Enqueue("removed " + e.Tag.TagNumber);
            buffer.TagInBufferEvent += (s, e) => log.Enqueue("one");
            buffer.MultipleTagsInBufferEvent += (s, e) => log.Enqueue("many " + e.TagCount);
            buffer.BufferEmptyEvent += (s, e) => log.Enqueue("empty");
            try
            {
                // A first read waits in staging until the tag has been read for EnterBufferPeriod.
                var staged = buffer.AddOrUpdateTag(new BufferTag("T1", -40));
                Assert.True(buffer.IsInStaging(staged));
                Assert.False(buffer.IsInBuffer(staged));
                // 250 ms exceeds the 200 ms EnterBufferPeriod, so the next read promotes T1 into
                // the buffer.
                await Task.Delay(250);
                var held = buffer.AddOrUpdateTag(new BufferTag("T1", -35));
                Assert.True(buffer.IsInBuffer(held));
                // ReadCount covers both reads, and MaxRssi keeps the stronger of -40 and -35.
                Assert.Equal(2, held.ReadCount);
                Assert.Equal(-35, held.MaxRssi);
                // This third read gives the single "updated T1" entry; the promoting read only
                // logged "added T1". Being weaker, -50 is not expected to lower MaxRssi.
                buffer.AddOrUpdateTag(new BufferTag("T1", -50));
                Assert.Equal(1, buffer.GetBufferCount());
                Assert.Equal(0, buffer.GetStagingCount());

                // Unread for longer than StaleBufferTagPeriod, the tag leaves and the buffer is empty.
                Assert.True(TestSupport.WaitFor(() => log.Contains("removed T1") && log.Last() == "empty"));
                // The filter keeps only T1's add and update entries and drops its removal, so the
                // order of these two is checked exactly.
                Assert.Equal(new[] { "added T1", "updated T1" }, log.Where(l => l.Contains("T1") && !l.StartsWith("removed")));
                // "one" is logged while T1 is the only tag held in the buffer.
                Assert.Contains("one", log);
                Assert.Empty(buffer.GetBufferTags());
            }
            finally
            {
                buffer.Stop();
            }
        }

        [Fact]
        public async Task TagBuffer_IgnoresWeakReads_CapsItsSize_AndCountsSeveralTags()
        {
            // An EnterBufferPeriod of zero lets the first reads qualify at once. A 5000 ms stale
            // period keeps A1 in the buffer for the whole test.
            var settings = Settings(0, 5000);
            // A read at -70 is weaker than -60, so W1 enters neither staging nor the buffer.
            settings.MinRssi = -60;
            var buffer = new TagBufferService<BufferTag>(TestSupport.NewLog(), settings);
            var many = 0;
            buffer.MultipleTagsInBufferEvent += (s, e) => many = e.TagCount;
            try
            {
                var weak = buffer.AddOrUpdateTag(new BufferTag("W1", -70));
                Assert.False(buffer.IsInStaging(weak) || buffer.IsInBuffer(weak));
                buffer.AddOrUpdateTag(new BufferTag("A1", -40));
                buffer.AddOrUpdateTag(new BufferTag("A2", -40));
                // A1 and A2 together make MultipleTagsInBufferEvent report a TagCount of 2.
                Assert.True(TestSupport.WaitFor(() => many == 2));
                // The probe carries only the tag number and RSSI 0, yet it removes A2. The second
                // call returns false because A2 is already gone.
                Assert.True(buffer.RemoveTag(new BufferTag("A2", 0)));
                Assert.False(buffer.RemoveTag(new BufferTag("A2", 0)));

                // With a size of one, a second qualifying tag stays in staging.
                settings.BufferSize = 1;
                settings.EnterBufferPeriod = TimeSpan.FromMilliseconds(1);
                buffer.AddOrUpdateTag(new BufferTag("A3", -40));
                // A 20 ms delay is far longer than the 1 ms EnterBufferPeriod, so A3 would qualify
                // if there were room.
                await Task.Delay(20);
                var waiting = buffer.AddOrUpdateTag(new BufferTag("A3", -40));
                // ReadDtDiff is compared in ticks: 20 ms is about 200,000 ticks against the
                // period's 10,000.
                Assert.True(waiting.ReadDtDiff > settings.EnterBufferPeriod.Ticks);
                Assert.True(buffer.IsInStaging(waiting));
                // With BufferSize 1 already taken by A1, A3 stays staged and A1 remains the only
                // buffered tag.
                Assert.Equal(new[] { "A1" }, buffer.GetBufferTags().Select(t => t.TagNumber));
            }
            finally
            {
                buffer.Stop();
            }
        }

        [Fact]
        public async Task TriggeredBuffer_SplitsReadsInsideAndOutsideTheWindow()
        {
            // A zero EnterBufferPeriod counts every read at once. The 10 second stale period keeps
            // T1 and T2 known for the whole test.
            var settings = new TriggeredTagBufferSettings { EnterBufferPeriod = TimeSpan.Zero, StaleBufferTagPeriod = TimeSpan.FromSeconds(10) };
            var buffer = new TriggeredTagBufferService<BufferTag>(TestSupport.NewLog(), settings);
            var log = new ConcurrentQueue<string>();
            buffer.TagAddedOutsideTriggerEvent += (s, e) => log.Enqueue("out+ " + e.Tag.TagNumber);
            buffer.TagUpdatedOutsideTriggerEvent += (s, e) => log.Enqueue("out~ " + e.Tag.TagNumber);
            buffer.TagAddedDuringTriggerEvent += (s, e) => log.Enqueue("in+ " + e.Tag.TagNumber);
            buffer.TagUpdatedDuringTriggerEvent += (s, e) => log.Enqueue("in~ " + e.Tag.TagNumber);
            buffer.NoTagsAddedDuringTriggerEvent += (s, e) => log.Enqueue("no new");
            buffer.NoTagsReadDuringTriggerEvent += (s, e) => log.Enqueue("no reads");
            try
            {
                buffer.AddOrUpdateTag(new BufferTag("T1", -40));
                buffer.StartTriggerWindow();
                Assert.True(buffer.TriggerActive);
                buffer.AddOrUpdateTag(new BufferTag("T2", -40));
                buffer.AddOrUpdateTag(new BufferTag("T2", -41));
                buffer.AddOrUpdateTag(new BufferTag("T1", -42));
                buffer.EndTriggerWindow();
                buffer.AddOrUpdateTag(new BufferTag("T2", -43));
                // In order: T1 read before the window, first T2 in the window, repeat T2, T1's
                // first read in the window (counted as an add, not an update), and T2 after the
                // window closed.
                Assert.Equal(new[] { "out+ T1", "in+ T2", "in~ T2", "in+ T1", "out~ T2" }, log);

                // An empty window reports that nothing was added or read.
                while (log.TryDequeue(out _))
                {
                }
                buffer.StartTriggerWindow();
                buffer.EndTriggerWindow();
                // Both events come from EndTriggerWindow, with "no new" before "no reads".
                Assert.Equal(new[] { "no new", "no reads" }, log);

                // A negative start offset counts reads from just before the trigger as inside; older
                // reads are reported outside once the offset has passed.
                while (log.TryDequeue(out _))
                {
                }
                // UpdateBufferSettings replaces the whole settings object, so the zero enter
                // period and 10 second stale period are restated along with the -400 ms offset.
                buffer.UpdateBufferSettings(new TriggeredTagBufferSettings
                {
                    EnterBufferPeriod = TimeSpan.Zero, StaleBufferTagPeriod = TimeSpan.FromSeconds(10), TriggerWindowStartOffset = TimeSpan.FromMilliseconds(-400)
                });
                buffer.AddOrUpdateTag(new BufferTag("T6", -40));
                // With no window open, "out+ T6" only appears after the 400 ms offset has passed,
                // hence the wait.
                Assert.True(TestSupport.WaitFor(() => log.Contains("out+ T6")));
                buffer.AddOrUpdateTag(new BufferTag("T7", -40));
                // T7 is read 100 ms before the window opens, within the 400 ms offset, so it is
                // reported as added during the trigger.
                await Task.Delay(100);
                buffer.StartTriggerWindow();
                Assert.True(TestSupport.WaitFor(() => log.Contains("in+ T7")));
                Assert.DoesNotContain("out+ T7", log);
            }
            finally
            {
                buffer.Stop();
            }
        }
    }
}
