/*
 * Tests the simulated UHF reader through its HTTP control server, its direct simulation calls and
 * the messages it listens to. Readers are built with mock sound, notify and battery services and a
 * licence service that can be swapped. They are then connected and started with TagObserved
 * already subscribed. Most tests post tag reads as JSON and collect what passes the reader's RSSI
 * thresholds, expected-tag and unique-tag modes, sessions, and licence and listener checks.
 * PostAndCollectAsync adds a marker read to each batch so a test knows when the batch has been
 * handled, and every reader is disposed in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.Contract.Services;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Hardware.Messages;
using Melvetor.Squid.Hardware.Mocks;
using Melvetor.Squid.Hardware.Model;
using Melvetor.Squid.Hardware.Services;
using Melvetor.Squid.Messaging.Messages;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hardware.Tests
{
    public class SimulatedUhfReaderTests
    {
        /// <summary>
        /// Two antennas on ports 1 and 2, one sensor and one actuator, served on a free local port.
        /// </summary>
        internal static SimulatedUhfReaderSettings NewSettings()
        {
            return new SimulatedUhfReaderSettings
            {
                UseLocalHost = true,
                ServerPort = TestSupport.FreePort(),
                AntennaSettings = new List<AntennaConfig> { new AntennaConfig { PortNo = 1 }, new AntennaConfig { PortNo = 2 } },
                SensorSettings = new List<SensorConfig> { new SensorConfig { PortNo = 1 } },
                ActuatorSettings = new List<ActuatorConfig> { new ActuatorConfig { PortNo = 1 } }
            };
        }

        /// <summary>
        /// Null licence or battery arguments fall back to the mocks, so tests only pass the service
        /// they vary.
        /// </summary>
        internal static SimulatedUhfReader NewReader(SimulatedUhfReaderSettings settings, ILicenseService licence = null, IBatteryMonitorService battery = null)
        {
            // MockLicenseService is the code's own test double: it licenses every device.
            return new SimulatedUhfReader(settings, new MockSoundService(), new MockNotifyService(),
                licence ?? new MockLicenseService(), battery ?? new BatteryMonitorService(new MockBatteryStateProvider()), TestSupport.NewLog());
        }

        private static async Task<SimulatedUhfReader> StartedReaderAsync(SimulatedUhfReaderSettings settings, ConcurrentQueue<UhfTag> seen)
        {
            var reader = NewReader(settings);
            // Subscribing before ConnectAsync and Start means no early read is lost, and also
            // gives the reader a listener.
            reader.TagObserved += (s, e) => seen.Enqueue(e.Tag);
            Assert.True(await reader.ConnectAsync());
            Assert.True(reader.Start());
            return reader;
        }

        private static object Read(string epc, double rssi = -40, int antenna = 1)
        {
            // Anonymous object serialized as one element of the TagReads JSON body; defaults are
            // RSSI -40 on antenna 1.
            return new { Epc = epc, Rssi = rssi, AntennaNo = antenna };
        }

        /// <summary>
        /// Posts the reads plus the marker read MARK (which passes every filter the tests set),
        /// waits for the marker and a little longer, and returns the EPCs seen apart from it.
        /// </summary>
        private static async Task<List<string>> PostAndCollectAsync(SimulatedUhfReaderSettings settings, ConcurrentQueue<UhfTag> seen, params object[] reads)
        {
            // The queue is emptied first so the returned list holds only this batch.
            while (seen.TryDequeue(out _))
            {
            }
            // The marker goes last with RSSI 0, above every threshold the tests set, so its
            // arrival shows the batch has been processed.
            await TestSupport.PostJsonAsync(settings.ServerPort, "TagReads", reads.Concat(new[] { Read("MARK", 0) }).ToList());
            Assert.True(TestSupport.WaitFor(() => seen.Any(t => t.TagNumber == "MARK")));
            await Task.Delay(200);
            return seen.Select(t => t.TagNumber).Where(n => n != "MARK").ToList();
        }

        [Fact]
        public async Task HttpControlServer_DrivesTagReadsGpiAndGpo_ToListenersAndAntennas()
        {
            var settings = NewSettings();
            var seen = new ConcurrentQueue<UhfTag>();
            var reader = await StartedReaderAsync(settings, seen);
            try
            {
                var onAntenna2 = new ConcurrentQueue<UhfTag>();
                reader.Antennas.Single(a => a.PortNo == 2).TagObserved += (s, e) => onAntenna2.Enqueue(e.Tag);
                var sensorEvents = new ConcurrentQueue<SensorEventArgs>();
                var actuatorEvents = new ConcurrentQueue<ActuatorEventArgs>();
                reader.SensorStateChange += (s, e) => sensorEvents.Enqueue(e);
                reader.ActuatorStateChange += (s, e) => actuatorEvents.Enqueue(e);

                var body = await TestSupport.PostJsonAsync(settings.ServerPort, "TagReads", new List<object> { Read("E2001", -45, 1), Read("E2002", -50, 2) });
                Assert.Equal("true", body);
                // Each read reaches the reader-wide listener, and only the antenna-2 read reaches
                // antenna 2's own TagObserved.
                Assert.True(TestSupport.WaitFor(() => seen.Count == 2 && onAntenna2.Count == 1));
                Assert.Equal("E2002", onAntenna2.Single().TagNumber);
                // The posted RSSI is carried onto the tag unchanged.
                Assert.Equal(-45, seen.Single(t => t.TagNumber == "E2001").Rssi);

                Assert.Equal("true", await TestSupport.PostJsonAsync(settings.ServerPort, "SetGpi", new { PortNo = 1, Status = GpioStatus.Active }));
                Assert.True(TestSupport.WaitFor(() => sensorEvents.Any(e => e.Port == 1 && e.Status == GpioStatus.Active && e.State)));
                Assert.True(TestSupport.WaitFor(() => reader.Sensors.Single().IsActive));

                Assert.Equal("true", await TestSupport.PostJsonAsync(settings.ServerPort, "SetGpo", new { PortNo = 1, Status = GpioStatus.Active }));
                Assert.True(TestSupport.WaitFor(() => actuatorEvents.Any(e => e.Port == 1 && e.Status == GpioStatus.Active)));
                // A port with no sensor is refused in the body.
                Assert.Equal("false", await TestSupport.PostJsonAsync(settings.ServerPort, "SetGpi", new { PortNo = 7, Status = GpioStatus.Active }));
            }
            finally
            {
                reader.Dispose();
            }
        }

        [Fact]
        public async Task UnlicensedReader_RefusesToStart_AndDropsReads()
        {
            var settings = NewSettings();
            // NoLicenseService makes the licence check fail; connecting still succeeds.
            var reader = NewReader(settings, new NoLicenseService());
            try
            {
                var seen = new ConcurrentQueue<UhfTag>();
                reader.TagObserved += (s, e) => seen.Enqueue(e.Tag);
                Assert.True(await reader.ConnectAsync());

                // Start checks the licence after connecting and records Unlicensed as the
                // operational status.
                Assert.False(reader.Start());
                Assert.Equal(DeviceState.Unlicensed, reader.DeviceOperationalStatus);
                Assert.False(reader.IsOperating());

                // The control server answers, but a reader that is not operating raises nothing.
                await TestSupport.PostJsonAsync(settings.ServerPort, "TagReads", new List<object> { Read("E2001") });
                await Task.Delay(300);
                Assert.Empty(seen);

                // The start message goes through the same licence check.
                new StartUhfReadingMessage().Send();
                await Task.Delay(300);
                Assert.False(reader.IsOperating());
            }
            finally
            {
                reader.Dispose();
            }
        }

        [Fact]
        public async Task PeriodicSimulatedTags_AndCsvSequence_AreRaisedWhileReading()
        {
            var settings = NewSettings();
            var seen = new ConcurrentQueue<UhfTag>();
            var reader = NewReader(settings);
            try
            {
                reader.TagObserved += (s, e) => seen.Enqueue(e.Tag);
                // Set up before connecting: one tag repeated periodically on antenna 2, plus a CSV
                // sequence of EPC, timestamp, RSSI and antenna rows.
                reader.AddSimulatedTag("AAAA", -42, 2);
                var csv = "EPC,Timestamp,RSSI,Antenna\n0xE2001,0.0,-45,1\nE2002,0.1,-50,2\nE2001,0.12,-44,1\n";
                reader.LoadSimulationDataFromFile(new MemoryStream(Encoding.UTF8.GetBytes(csv)));
                Assert.True(await reader.ConnectAsync());
                Assert.True(reader.Start());

                // The periodic tag repeats every 500 ms; the sequence starts a second after start
                // and loops.
                Assert.True(TestSupport.WaitFor(() => seen.Count(t => t.TagNumber == "AAAA") >= 2 && seen.Count(t => t.TagNumber == "E2001") >= 2));
                // The periodic tag keeps the antenna it was added with.
                Assert.Equal(2, seen.First(t => t.TagNumber == "AAAA").AntennaNo);
                Assert.Equal(2, seen.First(t => t.TagNumber == "E2002").AntennaNo);
                Assert.Equal(-50, seen.First(t => t.TagNumber == "E2002").Rssi);

                reader.Stop();
                Assert.Equal(DeviceState.Stopped, reader.DeviceOperationalStatus);
                // After stopping, 600 ms lets anything already in flight arrive; the count must
                // then hold for 700 ms, longer than the 500 ms period of the simulated tag.
                await Task.Delay(600);
                var count = seen.Count;
                await Task.Delay(700);
                Assert.Equal(count, seen.Count);
            }
            finally
            {
                reader.Dispose();
            }
        }

        [Fact]
        public async Task RssiFilter_GlobalAndPerAntenna()
        {
            var settings = NewSettings();
            settings.UseRxFilter = true;
            // With the global filter on, -59 is above -60 and passes, while -61 is dropped.
            settings.RxFilterPowerDbm = -60;
            var seen = new ConcurrentQueue<UhfTag>();
            var reader = await StartedReaderAsync(settings, seen);
            try
            {
                Assert.Equal(new[] { "E1" }, await PostAndCollectAsync(settings, seen, Read("E1", -59), Read("E2", -61)));

                // Per-antenna thresholds replace the global one: antenna 2 needs -30, antenna 1 keeps
                // its default of -1000.
                settings.UseIndividualAntennaPowerSettings = true;
                // AntennaSettings[1] is the antenna on port 2.
                settings.AntennaSettings[1].RxPowerDbm = -30;
                // The same settings object is changed in place and reapplied to the running
                // reader.
                reader.ApplySettings(settings);
                var passed = await PostAndCollectAsync(settings, seen, Read("E3", -40, 2), Read("E4", -20, 2), Read("E5", -90, 1));
                // E3 at -40 is below antenna 2's -30 and is dropped, E4 at -20 passes, and E5 at
                // -90 passes antenna 1's -1000; the list is sorted because the order of raised
                // reads is not asserted.
                Assert.Equal(new[] { "E4", "E5" }, passed.OrderBy(x => x));
            }
            finally
            {
                reader.Dispose();
            }
        }

        [Fact]
        public async Task ExpectedAndUniqueTags_AreCombinedWithOr()
        {
            var settings = NewSettings();
            var seen = new ConcurrentQueue<UhfTag>();
            var reader = await StartedReaderAsync(settings, seen);
            try
            {
                // MARK must be expected too, or the marker would be filtered out and
                // PostAndCollectAsync would never see it.
                reader.ExpectedTagsOnly(new[] { "X1", "MARK" });
                Assert.Equal(new[] { "X1" }, await PostAndCollectAsync(settings, seen, Read("X1"), Read("Y1")));

                // Unique mode on top: seeded tags count as seen, new tags pass once, expected tags
                // always pass.
                reader.UniqueEventsOnly(new[] { "S1" });
                // S1 counts as already seen and is dropped, Z1 is new and passes, and X1 passes as
                // expected; MARK keeps passing in every batch only because it is expected.
                var passed = await PostAndCollectAsync(settings, seen, Read("S1"), Read("Z1"), Read("X1"));
                Assert.Equal(new[] { "X1", "Z1" }, passed.OrderBy(x => x));
                // Z1 is now known and dropped; X1 still passes.
                Assert.Equal(new[] { "X1" }, await PostAndCollectAsync(settings, seen, Read("Z1"), Read("X1")));
            }
            finally
            {
                reader.Dispose();
            }
        }

        [Fact]
        public async Task Session_CollectsUniqueTagsUntilEnded()
        {
            var settings = NewSettings();
            var seen = new ConcurrentQueue<UhfTag>();
            var reader = await StartedReaderAsync(settings, seen);
            try
            {
                // Seeding puts S1 among the session tags before any read.
                reader.StartSession(new[] { new BufferTag("S1", -40) });
                // N1 is read twice, on different antennas and with different RSSI, yet must appear
                // only once in the session tags.
                await PostAndCollectAsync(settings, seen, Read("S1"), Read("N1"), Read("N1", -30, 2));
                reader.EndSession();
                await PostAndCollectAsync(settings, seen, Read("N2"));

                // SessionTags stays readable after EndSession, and N2, read after the end, is not
                // in it.
                var session = reader.SessionTags().Select(t => t.TagNumber).ToList();
                Assert.Contains("S1", session);
                Assert.Contains("N1", session);
                Assert.DoesNotContain("N2", session);
                Assert.Equal(1, session.Count(t => t == "N1"));
            }
            finally
            {
                reader.Dispose();
            }
        }

        [Fact]
        public async Task ReaderRequiringListeners_StartsOnlyWithOne_AndMessagesStartAndStopIt()
        {
            var settings = NewSettings();
            var reader = NewReader(settings);
            try
            {
                // With OperateWithoutListeners off, Start fails while TagObserved has no
                // subscriber.
                reader.OperateWithoutListeners = false;
                Assert.True(await reader.ConnectAsync());
                Assert.False(reader.Start());

                EventHandler<TagEventArgs> handler = (s, e) => { };
                reader.TagObserved += handler;
                // The start message starts the reader once it has a listener; each toggle message
                // then stops a running reader or starts a stopped one.
                new StartUhfReadingMessage().Send();
                Assert.True(TestSupport.WaitFor(() => reader.DeviceOperating));
                new UhfToggleReadingButtonPressedMessage().Send();
                Assert.True(TestSupport.WaitFor(() => !reader.DeviceOperating));
                new UhfToggleReadingButtonPressedMessage().Send();
                Assert.True(TestSupport.WaitFor(() => reader.DeviceOperating));

                // The last listener leaving stops the reader.
                reader.TagObserved -= handler;
                // Asserted without waiting: removing the last handler stops the reader before the
                // unsubscription returns.
                Assert.False(reader.DeviceOperating);
            }
            finally
            {
                reader.Dispose();
            }
        }
    }
}
