/*
 * Tests the storage services, both through an Autofac container and directly. The file-backed
 * entity and settings services write one JSON file per record under a root folder. Other
 * registrations cover the serialiser, file, settings and online-connectivity services, and the
 * file also tests an SQLite queue cache and two SQLite repositories. Each test works over a fresh
 * temporary folder from NewFolder, so no test reads another's files. The nested types are the test
 * records: Station and PrinterSettings keyed by Guid, CachedScan wrapping a Station for the cache,
 * and Label, whose Station is stored as text in a second column.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Melvetor.Squid.Contract.Configs;
using Melvetor.Squid.Contract.Model;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Glue;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Services;
using SQLite;
using SQLiteNetExtensions.Attributes;
using Xunit;
using static Squid.Tests.TestSupport;

namespace Squid.Tests
{
    public class ServiceTests
    {
        public class Station : IEntity
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
        }

        public class PrinterSettings : IEntity
        {
            public Guid Id { get; set; }
            /// <summary>
            /// GetSettings returns this default when nothing has been saved yet, as the first
            /// settings assertion expects.
            /// </summary>
            public string Printer { get; set; } = "default";
        }

        public class CachedScan : CachedEntityBase<Station>
        {
            public CachedScan() { }
            /// <summary>
            /// Hands the Station to the base class, which the cache test later reads back through
            /// Entity.
            /// </summary>
            public CachedScan(Station station) : base(station) { }
        }

        public class Label : SqLiteDbEntity
        {
            public string Sku { get; set; }
            public int Copies { get; set; }
            /// <summary>
            /// The SQLite extensions attribute stores Station as text in StationBlobbed, so only
            /// the WithChildren reads and writes fill or save it.
            /// </summary>
            [TextBlob(nameof(StationBlobbed))] public Station Station { get; set; }
            public string StationBlobbed { get; set; }
        }

        private class CacheConfig : ISqLiteCacheServiceConfig
        {
            public string CacheLocation { get; set; }
        }

        /// <summary>
        /// Each call makes a new uniquely named folder under the temp path and returns its full
        /// path.
        /// </summary>
        private static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "squid-" + Guid.NewGuid())).FullName;

        [Fact]
        public async Task EntityAndSettingsServicesFromSquidGlueKeepJsonFilesUnderTheStoragePath()
        {
            var root = NewFolder();
            var builder = new ContainerBuilder();
            builder.RegisterGenericSettingsService(root);
            using (var container = builder.Build())
            {
                var stations = container.Resolve<IEntityService<Station>>();
                var gate = new Station { Id = Guid.NewGuid(), Name = "Gate" };
                stations.Set(gate);
                await stations.SetAsync(new Station { Id = Guid.NewGuid(), Name = "Dock" });

                // The test expects a Stations folder directly under the root, holding one file
                // named by the record's Id.
                Assert.True(File.Exists(Path.Combine(root, "Stations", gate.Id + ".json")));
                Assert.Equal("Gate", (await stations.GetAsync(gate.Id)).Name);
                // Names are sorted before comparing because GetAll gives no order the test relies
                // on.
                Assert.Equal(new[] { "Dock", "Gate" }, stations.GetAll().Select(s => s.Name).OrderBy(n => n));
                await stations.DeleteAsync(gate);
                Assert.Null(stations.Get(gate.Id));
                // Only Dock is left after deleting Gate.
                Assert.Single(await stations.GetAllAsync());

                var settings = container.Resolve<ISettingsService<PrinterSettings>>();
                Assert.Equal("default", settings.GetSettings().Printer);
                await settings.SetSettingsAsync(new PrinterSettings { Printer = "ZPL-1" });
                // A second resolve still reads the saved value, so the setting outlives the call
                // that wrote it.
                Assert.Equal("ZPL-1", container.Resolve<ISettingsService<PrinterSettings>>().GetSettings().Printer);
                // Settings live in a settingstorage folder under the root, not in a folder named
                // after the type.
                Assert.Equal(Path.Combine(root, "settingstorage"), settings.GetFullDirectoryPath());
                Assert.True(settings.LastUpdatedUtc > DateTime.UtcNow.AddMinutes(-1));
            }
        }

        [Fact]
        public void SettingsServiceKeepsOneRecordAndDeletesTheOthers()
        {
            var root = NewFolder();
            var builder = new ContainerBuilder();
            builder.RegisterSettingsService<PrinterSettings>(root);
            builder.RegisterEntityService<Station>("site", root);
            using (var container = builder.Build())
            {
                // Passing a folder name puts the entity folder one level deeper: root, then site,
                // then Stations.
                Assert.Equal(Path.Combine(root, "site", "Stations"), container.Resolve<IEntityService<Station>>().GetFullDirectoryPath());
                var settings = container.Resolve<ISettingsService<PrinterSettings>>();
                settings.SetSettings(new PrinterSettings { Id = Guid.NewGuid(), Printer = "A" });
                // Two saves with different Ids still leave a single record, and either one may be
                // kept.
                settings.SetSettings(new PrinterSettings { Id = Guid.NewGuid(), Printer = "B" });

                var kept = settings.GetSettings().Printer;
                Assert.Contains(kept, new[] { "A", "B" });
                // Only one file remains in the settings folder after the two saves.
                Assert.Single(Directory.GetFiles(settings.GetFullDirectoryPath()));
                Assert.Equal(kept, settings.GetSettings().Printer);
            }
        }

        [Fact]
        public void EveryOtherSquidGlueRegistrationResolves()
        {
            var root = NewFolder();
            var builder = new ContainerBuilder();
            // The logging outputter is registered first so services that need a log can be
            // resolved.
            builder.RegisterInstance(new ListOutputter()).As<ILogOuttputer>();
            builder.RegisterGenericEntityService(root, typeof(NewtonsoftSerialiserService));
            builder.RegisterSettingsService<PrinterSettings>("site", root);
            builder.RegisterOnlineConnectivityService(typeof(DefaultOnlineConnectivityServiceConfig));
            using (var container = builder.Build())
            {
                // The serialiser type passed to the registration is the one the container hands
                // out.
                Assert.IsType<NewtonsoftSerialiserService>(container.Resolve<ISerialiserService>());
                Assert.Equal(root, container.Resolve<IFileService>().RootPath);
                Assert.Equal(Path.Combine(root, "Stations"), container.Resolve<IEntityService<Station>>().GetFullDirectoryPath());
                // The folder argument comes before settingstorage, as it does before Stations for
                // entities.
                Assert.Equal(Path.Combine(root, "site", "settingstorage"), container.Resolve<ISettingsService<PrinterSettings>>().GetFullDirectoryPath());
                // The test expects this interval from the default config type registered above.
                Assert.Equal(1800000, container.Resolve<IOnlineConnectivityServiceConfig>().OnlineCheckIntervalMs);
                container.Resolve<IOnlineConnectivityService>().PauseOnlineChecking();
            }

            var config = new DefaultOnlineConnectivityServiceConfig { Url = "http://127.0.0.1:1/" };
            builder = new ContainerBuilder();
            builder.RegisterInstance(new ListOutputter()).As<ILogOuttputer>();
            // Registering a config instance instead of a type makes the container return that same
            // object.
            builder.RegisterOnlineConnectivityService(config);
            using (var container = builder.Build())
            {
                Assert.Same(config, container.Resolve<IOnlineConnectivityServiceConfig>());
                // The config points at a loopback port the test expects nothing to answer on, so
                // the check reports offline.
                Assert.False(container.Resolve<IOnlineConnectivityService>().IsDeviceOnline());
            }
        }

        [Fact]
        public void SqLiteCacheServiceQueuesEntitiesOldestFirst()
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(NewLog());
            builder.RegisterInstance(new CacheConfig { CacheLocation = Path.Combine(NewFolder(), "cache.db") }).As<ISqLiteCacheServiceConfig>();
            builder.RegisterType<NewtonsoftSerialiserService>().As<ISerialiserService>();
            // SingleInstance gives every resolve in this container the same cache object.
            builder.RegisterType<SqLiteCacheService>().As<ICacheService>().SingleInstance();
            using (var container = builder.Build())
            {
                var cache = container.Resolve<ICacheService>();
                cache.Push(new CachedScan(new Station { Name = "first" }));
                cache.Push(new CachedScan(new Station { Name = "second" }));

                // Pushes are read back oldest first, so "first" comes out before "second".
                var next = cache.GetNext<CachedScan>();
                Assert.Equal("first", next.Entity.Name);
                // GetNext leaves the entry in the cache, so the count stays at 2.
                Assert.Equal(2, cache.Count<CachedScan>());
                cache.ReCache(next);
                // The test expects a pushed entry to start at 1 resend attempt and ReCache to add
                // one, giving 2.
                Assert.Equal(2, cache.Get<CachedScan>(next.Id).ResendAttempts);
                // Only the untouched "second" entry still has 1 attempt.
                Assert.Single(cache.GetAll<CachedScan>(c => c.ResendAttempts == 1));

                cache.Remove<CachedScan>(next.Id);
                Assert.Equal("second", cache.GetAll<CachedScan>().Single().Entity.Name);
                cache.EmptyCache<CachedScan>();
                Assert.Equal(0, cache.Count<CachedScan>());
            }
        }

        [Fact]
        public void SqLiteDbRepositoryServiceStoresQueriesAndPagesRecords_WithTextBlobChildren()
        {
            var repo = new SqLiteDbRepositoryService<Label>(Path.Combine(NewFolder(), "labels.db"));
            for (var i = 1; i <= 5; i++)
            {
                repo.InsertOrReplaceCacheRecord(new Label { Sku = "S" + i, Copies = i });
            }

            Assert.Equal(5, repo.Count());
            // False sorts Copies from high to low: the filter keeps S2 to S5, and S5 comes first.
            Assert.Equal("S5", repo.FirstOrDefault(x => x.Copies > 1, x => x.Copies, false).Sku);
            // Copies below 5 gives S4, S3, S2, S1 from high to low; skipping 1 and taking 2 leaves
            // S3 and S2.
            Assert.Equal(new[] { "S3", "S2" }, repo.ToList(x => x.Copies < 5, x => x.Copies, false, 1, 2).Select(x => x.Sku));

            var label = repo.FirstOrDefault(x => x.Sku == "S2");
            label.Copies = 20;
            // The label already has an Id, so this call updates the S2 row in place.
            repo.InsertOrUpdateCacheRecord(label);
            Assert.Equal(20, repo.FirstOrDefault(x => x.Sku == "S2").Copies);

            var withStation = new Label { Sku = "S6", Station = new Station { Name = "Gate" } };
            repo.InsertOrUpdateCacheRecordWithChildren(withStation);
            // A plain read leaves the text column unparsed, so Station stays null.
            Assert.Null(repo.FirstOrDefault(x => x.Sku == "S6").Station);
            Assert.Equal("Gate", repo.FirstOrDefaultWithChildren(x => x.Sku == "S6").Station.Name);
            Assert.Equal("Gate", repo.GetCacheRecordWithChildren(withStation.Id).Station.Name);

            // Copies from 4 to 9 matches S4 and S5 only, since S2 now has 20 copies and S6 has
            // none.
            Assert.Equal(2, repo.DeleteCacheRecords(x => x.Copies >= 4 && x.Copies < 10));
            Assert.Equal(1, repo.DeleteCacheRecord(label));
            // S2, S4 and S5 are gone, leaving S1, S3 and S6.
            Assert.Equal(new[] { "S1", "S3", "S6" }, repo.ToListWithChildren().Select(x => x.Sku).OrderBy(x => x));
            repo.DisposeCacheDb();
        }

        [Fact]
        public void SqLiteGenericRepositoryServiceServesAnyEntityType()
        {
            var repo = new SqLiteGenericRepositoryService(Path.Combine(NewFolder(), "generic.db"));
            var label = new Label { Sku = "G1", Station = new Station { Name = "Dock" } };
            repo.InsertCacheRecordWithChildren(label);
            // The test expects the insert to write a positive Id back onto the object.
            Assert.True(label.Id > 0);

            label.Station.Name = "Yard";
            // Replacing with children rewrites the stored Station text, so the new name is what is
            // read back.
            repo.InsertOrReplaceCacheRecordWithChildren(label);
            Assert.Equal("Yard", repo.ToListWithChildren<Label>(x => x.Sku == "G1").Single().Station.Name);
            Assert.Equal(1, repo.Count<Label>());

            repo.DeleteCacheRecord(label, true);
            Assert.Equal(0, repo.Count<Label>(x => x.Sku == "G1"));
            repo.DisposeCacheDb();
        }
    }
}
