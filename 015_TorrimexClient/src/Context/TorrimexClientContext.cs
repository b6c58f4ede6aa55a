/*
 * An EF Core DbContext over a local SQLite file holding offline copies of server DTOs, cached
 * request results, authentication data and sync and maintenance records. The config constructor
 * takes a connection pool from SqliteDatabaseManager for the configured connection string. It then
 * compares the file against the latest migration and rebuilds it when the file is missing or
 * behind. OnConfiguring hands a pooled connection to the SQLite provider, and OnModelCreating
 * makes foreign keys cascade and stores DateTimeOffset values as binary. Both dispose paths hand
 * the connection back to the pool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Data.Common;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Context;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Reasons;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Dto.Tags;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Model.Authentication;
using Torrimex.Client.Model.Model.Sync;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Torrimex.Client.Context
{
    public class TorrimexClientContext : DbContext, ITorrimexClientContext
    {
        /// <summary>
        /// Its DbConnectionString is passed to the pool as a connection string and also to
        /// File.Exists and File.Delete as a file path.
        /// </summary>
        private IOfflineDbConfig _dbConfig;
        /// <summary>
        /// Stays null when the options constructor is used, which is why OnConfiguring and both
        /// dispose methods check it before use.
        /// </summary>
        private readonly SqliteConnectionPool _connectionPool;

        /// <summary>
        /// Offline Record Sets
        /// </summary>

        public DbSet<RepoMaintenanceRecord> RepoMaintenanceRecords { get; set; }
        public DbSet<RepoSyncRecord> RepoSyncRecords { get; set; }
        public DbSet<ReadEntityExtendedPropertyDto> EntityExtendedProperties { get; set; }
        public DbSet<TagDetailDto> Tags { get; set; }
        public DbSet<EpOptionsDto> EpOptions { get; set; }
        public DbSet<ReadMediaDto> Media { get; set; }
        public DbSet<ReadItemMediaDto> ItemMedia { get; set; }

        /*Item*/
        public DbSet<ItemDetailDto> ItemDetails { get; set; }
        public DbSet<ReadItemExtendedPropertyDto> ItemExtendedProperties { get; set; }
        public DbSet<CachedRequest<ItemDetailDto>> CachedItemRequests { get; set; }

        /*Place*/
        public DbSet<PlaceDetailDto> PlaceDetails { get; set; }
        public DbSet<PlaceGeoCoordinatesDto> PlaceGeoCoordinates { get; set; }
        public DbSet<CachedRequest<PlaceDetailDto>> CachedPlaceRequests { get; set; }

        /*Person*/
        public DbSet<PersonDetailDto> PersonDetails { get; set; }
        public DbSet<CachedRequest<PersonDetailDto>> CachedPersonRequests { get; set; }

        /*Sku*/
        public DbSet<SkuDetailDto> SkuDetails { get; set; }
        public DbSet<ReadSkuExtendedPropertyDto> SkuExtendedProperties { get; set; }
        public DbSet<CachedRequest<SkuDetailDto>> CachedSkuRequests { get; set; }

        /*Template*/
        public DbSet<TemplateDetailDto> TemplateDetails { get; set; }
        public DbSet<TemplateExtendedPropertyDto> TemplateExtendedProperties { get; set; }
        public DbSet<CachedRequest<TemplateDetailDto>> CachedTemplateRequests { get; set; }

        /*Collection*/
        public DbSet<CollectionDetailDto> CollectionDetails { get; set; }
        public DbSet<ReadCollectionExtendedPropertyDto> CollectionExtendedProperties { get; set; }
        public DbSet<CItemSummaryDto> CItemSummaryDtos { get; set; }
        public DbSet<CPlaceSummaryDto> CPlaceSummaryDtos { get; set; }
        public DbSet<CPersonSummaryDto> CPersonSummaryDtos { get; set; }
        public DbSet<CCollectionSummaryDto> CCollectionSummaryDtos { get; set; }
        public DbSet<CachedRequest<CollectionDetailDto>> CachedCollectionRequests { get; set; }
        
        /*Authentication*/
        public DbSet<AuthenticatedUser> AuthenticatedUsers { get; set; }
        public DbSet<AuthenticatedAgent> AuthenticatedAgents { get; set; }
        public DbSet<Permission> Permissions { get; set; }

        /*Reasons*/
        public DbSet<ReasonDetailDto> ReasonDetails { get; set; }
        public DbSet<CachedRequest<ReasonDetailDto>> CachedReasonRequests { get; set; }

        /*EventTypes*/
        public DbSet<EventTypeDetailDto> EventTypeDetails { get; set; }
        public DbSet<CachedRequest<EventTypeDetailDto>> CachedEventTypeRequests { get; set; }

        /// <summary>
        /// _connectionPool must be assigned before the first use of Database, because that first
        /// use runs OnConfiguring, which returns without configuring a provider while the pool is
        /// null.
        /// </summary>
        public TorrimexClientContext(IOfflineDbConfig dbConfig)
        {
            _dbConfig = dbConfig;

            //Create connection pool with connection string. put a large number of max pool size
            _connectionPool = SqliteDatabaseManager.GetConnectionPool(_dbConfig.DbConnectionString, 100);
            
            //Set command timeout for a busy environment so that it doesnt time out randomly
            Database.SetCommandTimeout(300);
            
            // A missing file means a fresh database, so all migrations are applied directly.
            if (!File.Exists(_dbConfig.DbConnectionString))
            {
                //if the db file doesnt exist, run the migration
                Database.Migrate();
            }
            else //if file exists, check if migration is required
            {
                try
                {
                    // Only the last migration id on each side is compared; for example, a file
                    // that has applied migration A, when the code also defines a later B, gives A
                    // against B and triggers a rebuild.
                    var appliedMigrations = Database.GetAppliedMigrations().LastOrDefault();
                    var updateMigrations = Database.GetMigrations().LastOrDefault();

                    // If no migrations are defined, both values are null and the check passes; a
                    // file with none applied gives null against the latest id and fails.
                    if (appliedMigrations != updateMigrations)
                    {
                        // Thrown only to reach the rebuild path in the catch, which also handles
                        // any exception raised while reading the migration lists.
                        throw new InvalidOperationException();
                    }
                }
                catch (Exception)
                {
                    //if migration fails, delete the db and re run migration
                    try
                    {
                        // Returns the context's current connection, the one OnConfiguring took
                        // from the pool, or null if the context is already disposed.
                        DbConnection conn = GetConnection();

                        //in order to delete db, all connection to db need to be closed
                        conn.Close();

                        // Deleting the file discards every offline record, so after the rebuild
                        // the local store starts empty.
                        File.Delete(_dbConfig.DbConnectionString);

                        //open db connection again
                        conn.Open();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    // Runs even if the close, delete or reopen above failed, in which case pending
                    // migrations are applied to the existing file instead.
                    Database.Migrate();
                }
            }
        }

        /// <summary>
        /// Used when options are supplied from outside: no pool, no command timeout and no
        /// migration check, so the options must already name a provider.
        /// </summary>
        public TorrimexClientContext(DbContextOptions<TorrimexClientContext> options) : base(options) { }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // With options-based construction there is no pool, so the supplied options are left
            // as they are.
            if (_connectionPool == null) return;

            //Get connection from connection pool
            var connection = _connectionPool.GetConnection();

            //since context is not pooled, sqlite pooling wont work unless connection is passed
            optionsBuilder
                .EnableSensitiveDataLogging()
                .UseSqlite(connection);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            //https://github.com/aspnet/EntityFrameworkCore/issues/10012
            var cascadeFKs = modelBuilder.Model.GetEntityTypes()
                .SelectMany(e => e.GetForeignKeys());
            // Applies to every foreign key in the model, so deleting a parent row also deletes its
            // dependents in all relationships.
            foreach (var fk in cascadeFKs)
                fk.DeleteBehavior = DeleteBehavior.Cascade;

            //Sqlite doesn't support DateTimeOffset and Ticks are not preserved. So store as binary data
            //https://docs.microsoft.com/en-us/ef/core/modeling/value-conversions
            if (Database.ProviderName == "Microsoft.EntityFrameworkCore.Sqlite")
            {
                // Runs only for the SQLite provider; other providers keep their native
                // DateTimeOffset mapping.
                IEnumerable<IMutableEntityType> entityTypes = modelBuilder.Model.GetEntityTypes();
                foreach (var itemType in entityTypes)
                {
                    // Picks the public properties of the entity's CLR type whose type is
                    // DateTimeOffset or nullable DateTimeOffset.
                    IEnumerable<PropertyInfo> properties = itemType.ClrType.GetProperties()
                        .Where(p => p.PropertyType == typeof(DateTimeOffset) ||
                                    p.PropertyType == typeof(DateTimeOffset?));

                    foreach (PropertyInfo property in properties)
                    {
                        // Each matching property is stored as a binary value through the
                        // converter, so SQL ordering and comparisons act on that encoded value.
                        modelBuilder
                            .Entity(itemType.Name)
                            .Property(property.Name)
                            .HasConversion(new DateTimeOffsetToBinaryConverter());
                    }
                }
            }

            // Called after the custom conventions so the base implementation still runs for this
            // model.
            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// Lets callers and the dispose methods reach the underlying connection without an
        /// exception once the context is disposed.
        /// </summary>
        public DbConnection GetConnection()
        {
            try
            {
                // Database throws ObjectDisposedException after disposal, which the catch below
                // turns into a null result.
                return Database?.GetDbConnection();

            }
            catch (ObjectDisposedException)
            {
                return null;
            }
        }

        /// <summary>
        /// The connection is read before base.Dispose because afterwards GetConnection would return
        /// null and nothing would be handed back to the pool.
        /// </summary>
        public override void Dispose()
        {
            var conn = GetConnection();
            base.Dispose();
            //Release the connection to the connection pool
            _connectionPool?.ReleaseConnection(conn);
        }

        /// <summary>
        /// Unlike Dispose, the connection goes back to the pool before the base disposal starts.
        /// </summary>
        public override ValueTask DisposeAsync()
        {
            var conn = GetConnection();
            _connectionPool?.ReleaseConnection(conn);
            return base.DisposeAsync();
        }
    }
}
