/*
 * Tests MemoryCacheManager<T> with a TestLogger. It covers keys built from the type name, storing,
 * reading and removing in both sync and async forms, expiry, and the requirement for a logger. It
 * also covers the rule that a value equal in content to the stored one does not replace it unless
 * the caller forces it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Navigator.SharedKernel.GlobalHelpers;
using Xunit;

namespace SharedKernel.Tests
{
    public class MemoryCacheTests
    {
        public class Setting
        {
            public string Name { get; set; }
            public int Value { get; set; }
        }

        [Fact]
        public async Task StoredValueIsReadBackUntilRemoved()
        {
            var cache = new MemoryCacheManager<Setting>(new TestLogger());
            // The key is the type name, an underscore and the given text, as the assertion below
            // confirms.
            var key = cache.GenerateKey("printer");
            var setting = new Setting { Name = "speed", Value = 4 };

            await cache.AddOrUpdateCacheAsync(key, setting, TimeSpan.FromMinutes(5));

            Assert.Equal("Setting_printer", key);
            // Assert.Same shows the cache returns the stored reference itself.
            Assert.Same(setting, await cache.GetFromCacheAsync(key));
            await cache.RemoveFromCacheAsync(key);
            // After removal, both the existence check and a plain read must report the entry gone.
            Assert.False(cache.ExistsInCache(key));
            Assert.Null(cache.GetFromCache(key));
        }

        [Fact]
        public void EqualValueKeepsEntryAndChangedValueReplacesIt()
        {
            var logger = new TestLogger();
            var cache = new MemoryCacheManager<Setting>(logger);
            var first = new Setting { Name = "speed", Value = 4 };
            cache.AddOrUpdateCache("k", first, TimeSpan.FromMinutes(5));

            // A new object with the same Name and Value counts as equal. The original reference
            // stays stored, and the skip is logged with exactly this message.
            cache.AddOrUpdateCache("k", new Setting { Name = "speed", Value = 4 }, TimeSpan.FromMinutes(5));
            Assert.Same(first, cache.GetFromCache("k"));
            Assert.Contains(logger.Entries, e => e.Message == "Not updating cache for key 'k' because values are equal.");

            var changed = new Setting { Name = "speed", Value = 5 };
            // Changing Value from 4 to 5 makes the values unequal, so the new object replaces the
            // entry.
            cache.AddOrUpdateCache("k", changed, TimeSpan.FromMinutes(5));
            Assert.Same(changed, cache.GetFromCache("k"));

            var forced = new Setting { Name = "speed", Value = 5 };
            // ignoreExisting: true replaces the entry even though forced matches the stored value
            // field for field.
            cache.AddOrUpdateCache("k", forced, TimeSpan.FromMinutes(5), ignoreExisting: true);
            Assert.Same(forced, cache.GetFromCache("k"));
        }

        [Fact]
        public void EntryExpiresAfterItsDuration()
        {
            var cache = new MemoryCacheManager<string>(new TestLogger());
            cache.AddOrUpdateCache("k", "v", TimeSpan.FromMilliseconds(50));

            // The entry lives 50 ms and the sleep lasts 200 ms, leaving a 150 ms margin past
            // expiry before the read.
            Thread.Sleep(200);

            Assert.Null(cache.GetFromCache("k"));
        }

        [Fact]
        public void LoggerIsRequired()
        {
            Assert.Throws<ArgumentNullException>(() => new MemoryCacheManager<string>(null));
        }
    }
}
