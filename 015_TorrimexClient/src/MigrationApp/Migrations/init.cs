/*
 * Builds and removes the whole local database schema as one Entity Framework Core migration: Up
 * creates thirty-four tables and then one index on each foreign key column, and Down drops those
 * same thirty-four tables. Up creates principals before dependents: first the login,
 * cached-request, detail, summary and bookkeeping tables, then the child tables keyed to them,
 * with EpOptions last because it points at all four extended-property tables. Down runs in the
 * opposite direction, so no table is dropped while another still references it. Every foreign key
 * cascades on delete, so removing a parent row removes its children down the chain. Dates and
 * times are stored as 64-bit integers. Related entities are stored as an id column plus a copied
 * name column, with no foreign key, so those rows do not need the referenced entity to be stored
 * locally.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace MigrationApp.Migrations
{
    public partial class init : Migration
    {
        /// <summary>
        /// Creates every table the context maps: the synced entities, their child rows (tags,
        /// media, extended properties, options), the cached requests, the sync and maintenance
        /// records, and the offline logins with their permissions.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Creates a standalone table with no foreign keys of its own. Permissions later
            // references it, so it has to exist before that table is created. Both heartbeat
            // columns are non-null ints, so every agent row must carry a number for each. Token
            // and RefreshToken are plain nullable text with no length limit set here.
            migrationBuilder.CreateTable(
                name: "AuthenticatedAgents",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    AgentId = table.Column<Guid>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    HardwareKey = table.Column<string>(nullable: true),
                    Token = table.Column<string>(nullable: true),
                    RefreshToken = table.Column<string>(nullable: true),
                    HeartBeatDurationSeconds = table.Column<int>(nullable: false),
                    HeartBeatMissedThreshold = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // The key is a Guid column with no database default, so the inserting code
                    // must supply each Id. The same holds for every table in this migration.
                    // AgentId is a separate non-null Guid with no unique index, so the database
                    // accepts two rows carrying the same AgentId.
                    table.PrimaryKey("PK_AuthenticatedAgents", x => x.Id);
                });

            // Holds per-user identity and credential columns, with PasswordHash, Token and
            // RefreshToken as nullable text. Like the agent table, it must be created before
            // Permissions, whose AuthenticatedUserId foreign key refers to this table's Id.
            migrationBuilder.CreateTable(
                name: "AuthenticatedUsers",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    UserId = table.Column<Guid>(nullable: false),
                    PersonId = table.Column<Guid>(nullable: false),
                    Username = table.Column<string>(nullable: true),
                    Email = table.Column<string>(nullable: true),
                    PasswordHash = table.Column<string>(nullable: true),
                    Token = table.Column<string>(nullable: true),
                    RefreshToken = table.Column<string>(nullable: true),
                    GivenName = table.Column<string>(nullable: true),
                    Surname = table.Column<string>(nullable: true),
                    SsoUsername = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // Id is the row key. UserId and PersonId are separate non-null Guids with no
                    // index or foreign key. Username, Email and SsoUsername carry no unique
                    // constraint, so a lookup by any of them can match more than one row.
                    table.PrimaryKey("PK_AuthenticatedUsers", x => x.Id);
                });

            // This is the first of eight request tables with identical columns, one for each
            // entity kind. None of them has a foreign key, so a cached request outlives the
            // deletion of the entity it names and may refer to an entity that is not stored
            // locally. EntityId is nullable, so a request can carry no entity id, while
            // EntityVersionNo is always present.
            migrationBuilder.CreateTable(
                name: "CachedCollectionRequests",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    UserId = table.Column<Guid>(nullable: false),
                    RequestTime = table.Column<long>(nullable: false),
                    RequestType = table.Column<string>(nullable: true),
                    RequestDto = table.Column<string>(nullable: true),
                    DtoTypeName = table.Column<string>(nullable: true),
                    EntityId = table.Column<Guid>(nullable: true),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    EntityCopy = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // RequestTime is a non-null 64-bit integer rather than a date type. Any
                    // ordering of cached requests has to sort on that number, and its unit is set
                    // by the code that writes it. No index covers RequestTime or UserId, so
                    // nothing in the schema speeds a filter or sort on them.
                    table.PrimaryKey("PK_CachedCollectionRequests", x => x.Id);
                });

            // Event type requests use the same nine columns. RequestDto holds the request as
            // nullable text, and DtoTypeName sits beside it as a separate nullable string, so the
            // schema does not require the two to be set together.
            migrationBuilder.CreateTable(
                name: "CachedEventTypeRequests",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    UserId = table.Column<Guid>(nullable: false),
                    RequestTime = table.Column<long>(nullable: false),
                    RequestType = table.Column<string>(nullable: true),
                    RequestDto = table.Column<string>(nullable: true),
                    DtoTypeName = table.Column<string>(nullable: true),
                    EntityId = table.Column<Guid>(nullable: true),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    EntityCopy = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // EntityCopy is another nullable text column, independent of RequestDto. The
                    // schema lets either be null without the other, so code reading a cached row
                    // has to handle each one being missing on its own.
                    table.PrimaryKey("PK_CachedEventTypeRequests", x => x.Id);
                });

            // Item requests get a table of their own rather than sharing one. Because each kind
            // has its own table, a column added for one kind changes only that table and has to be
            // repeated in every request table meant to keep the same shape.
            migrationBuilder.CreateTable(
                name: "CachedItemRequests",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    UserId = table.Column<Guid>(nullable: false),
                    RequestTime = table.Column<long>(nullable: false),
                    RequestType = table.Column<string>(nullable: true),
                    RequestDto = table.Column<string>(nullable: true),
                    DtoTypeName = table.Column<string>(nullable: true),
                    EntityId = table.Column<Guid>(nullable: true),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    EntityCopy = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CachedItemRequests", x => x.Id);
                });

            // Each row is one queued request keyed by its own Guid, so several requests for the
            // same EntityId can sit side by side. Nothing unique ties EntityId and EntityVersionNo
            // together, and the database rejects no duplicate pair.
            migrationBuilder.CreateTable(
                name: "CachedPersonRequests",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    UserId = table.Column<Guid>(nullable: false),
                    RequestTime = table.Column<long>(nullable: false),
                    RequestType = table.Column<string>(nullable: true),
                    RequestDto = table.Column<string>(nullable: true),
                    DtoTypeName = table.Column<string>(nullable: true),
                    EntityId = table.Column<Guid>(nullable: true),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    EntityCopy = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CachedPersonRequests", x => x.Id);
                });

            // EntityVersionNo is non-null here as in every request table. A request whose EntityId
            // is null still needs some number written to that column before the insert is
            // accepted.
            migrationBuilder.CreateTable(
                name: "CachedPlaceRequests",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    UserId = table.Column<Guid>(nullable: false),
                    RequestTime = table.Column<long>(nullable: false),
                    RequestType = table.Column<string>(nullable: true),
                    RequestDto = table.Column<string>(nullable: true),
                    DtoTypeName = table.Column<string>(nullable: true),
                    EntityId = table.Column<Guid>(nullable: true),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    EntityCopy = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CachedPlaceRequests", x => x.Id);
                });

            // Reason requests repeat the shared request shape unchanged. Like the others, this
            // table has no child table and no foreign key, so Down can drop it before anything
            // else.
            migrationBuilder.CreateTable(
                name: "CachedReasonRequests",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    UserId = table.Column<Guid>(nullable: false),
                    RequestTime = table.Column<long>(nullable: false),
                    RequestType = table.Column<string>(nullable: true),
                    RequestDto = table.Column<string>(nullable: true),
                    DtoTypeName = table.Column<string>(nullable: true),
                    EntityId = table.Column<Guid>(nullable: true),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    EntityCopy = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CachedReasonRequests", x => x.Id);
                });

            // SKU requests keep the same layout. Any EntityId stored here is not checked against
            // SkuDetails, so a request can name a SKU that has since been removed.
            migrationBuilder.CreateTable(
                name: "CachedSkuRequests",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    UserId = table.Column<Guid>(nullable: false),
                    RequestTime = table.Column<long>(nullable: false),
                    RequestType = table.Column<string>(nullable: true),
                    RequestDto = table.Column<string>(nullable: true),
                    DtoTypeName = table.Column<string>(nullable: true),
                    EntityId = table.Column<Guid>(nullable: true),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    EntityCopy = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CachedSkuRequests", x => x.Id);
                });

            // This is the last of the eight request tables. Together they cover collections, event
            // types, items, persons, places, reasons, SKUs and templates, one for each of the
            // eight detail tables created below.
            migrationBuilder.CreateTable(
                name: "CachedTemplateRequests",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    UserId = table.Column<Guid>(nullable: false),
                    RequestTime = table.Column<long>(nullable: false),
                    RequestType = table.Column<string>(nullable: true),
                    RequestDto = table.Column<string>(nullable: true),
                    DtoTypeName = table.Column<string>(nullable: true),
                    EntityId = table.Column<Guid>(nullable: true),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    EntityCopy = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CachedTemplateRequests", x => x.Id);
                });

            // Summary rows for collections, with exactly the same columns as CollectionDetails
            // below. The two tables are separate and unlinked, so a collection may have a row in
            // either, both or neither. EndDate is nullable while StartDate is not, so a row with
            // no end keeps EndDate null. TemplateId is required but has no foreign key to
            // TemplateDetails.
            migrationBuilder.CreateTable(
                name: "CCollectionSummaryDtos",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreatedByUserId = table.Column<Guid>(nullable: true),
                    CreatedByUserFullName = table.Column<string>(nullable: true),
                    DateCreated = table.Column<long>(nullable: false),
                    LastModifiedByUserId = table.Column<Guid>(nullable: true),
                    LastModifiedByUserFullName = table.Column<string>(nullable: true),
                    DateLastModified = table.Column<long>(nullable: false),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    LastSyncOn = table.Column<long>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    Active = table.Column<bool>(nullable: false),
                    StartDate = table.Column<long>(nullable: false),
                    EndDate = table.Column<long>(nullable: true),
                    TemplateId = table.Column<Guid>(nullable: false),
                    TemplateName = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // This key is the target of EntityExtendedProperties.CollectionId, so extended
                    // properties can hang off a summary row as well as off a detail row. Deleting
                    // the summary row removes the properties linked this way.
                    table.PrimaryKey("PK_CCollectionSummaryDtos", x => x.Id);
                });

            // Flattened item rows that copy SKU, place, tag, person and media values next to the
            // item's own columns. SkuId and PlaceId are non-null but have no foreign key, so the
            // SKU or place they name need not be stored locally. The database also does not
            // refresh the copied names when that entity changes. Quantity is a required decimal,
            // while Multiplier and UnitCost may be null.
            migrationBuilder.CreateTable(
                name: "CItemSummaryDtos",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreatedByUserId = table.Column<Guid>(nullable: true),
                    CreatedByUserFullName = table.Column<string>(nullable: true),
                    DateCreated = table.Column<long>(nullable: false),
                    LastModifiedByUserId = table.Column<Guid>(nullable: true),
                    LastModifiedByUserFullName = table.Column<string>(nullable: true),
                    DateLastModified = table.Column<long>(nullable: false),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    LastSyncOn = table.Column<long>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    Latitude = table.Column<double>(nullable: true),
                    Longitude = table.Column<double>(nullable: true),
                    DateLastMoved = table.Column<long>(nullable: true),
                    SkuId = table.Column<Guid>(nullable: false),
                    SkuName = table.Column<string>(nullable: true),
                    SkuType = table.Column<int>(nullable: false),
                    SkuNumber = table.Column<string>(nullable: true),
                    UpperBound = table.Column<decimal>(nullable: true),
                    LowerBound = table.Column<decimal>(nullable: true),
                    PlaceId = table.Column<Guid>(nullable: false),
                    PlaceName = table.Column<string>(nullable: true),
                    TagId = table.Column<Guid>(nullable: true),
                    TagNumber = table.Column<string>(nullable: true),
                    TagType = table.Column<int>(nullable: true),
                    PersonId = table.Column<Guid>(nullable: true),
                    PersonName = table.Column<string>(nullable: true),
                    PersonGivenName = table.Column<string>(nullable: true),
                    PersonSurame = table.Column<string>(nullable: true),
                    PersonEmail = table.Column<string>(nullable: true),
                    PlaceLeftBower = table.Column<int>(nullable: false),
                    PlaceRightBower = table.Column<int>(nullable: false),
                    Thumbnail = table.Column<string>(nullable: true),
                    MediaFriendlyName = table.Column<string>(nullable: true),
                    State = table.Column<int>(nullable: true),
                    Quantity = table.Column<decimal>(nullable: false),
                    Multiplier = table.Column<decimal>(nullable: true),
                    AssetNumber = table.Column<string>(nullable: true),
                    UnitCost = table.Column<decimal>(nullable: true),
                    IsSkuLevelCost = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // EntityExtendedProperties.ItemId references this key. Deleting a summary row
                    // therefore deletes those property rows and, through them, any EpOptions rows
                    // that point at those properties.
                    table.PrimaryKey("PK_CItemSummaryDtos", x => x.Id);
                });

            // Detail rows for collections. EntityExtendedProperties.CollectionDetailDtoId is the
            // only column in the schema that points here, so this table has just that one child.
            migrationBuilder.CreateTable(
                name: "CollectionDetails",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreatedByUserId = table.Column<Guid>(nullable: true),
                    CreatedByUserFullName = table.Column<string>(nullable: true),
                    DateCreated = table.Column<long>(nullable: false),
                    LastModifiedByUserId = table.Column<Guid>(nullable: true),
                    LastModifiedByUserFullName = table.Column<string>(nullable: true),
                    DateLastModified = table.Column<long>(nullable: false),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    LastSyncOn = table.Column<long>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    Active = table.Column<bool>(nullable: false),
                    StartDate = table.Column<long>(nullable: false),
                    EndDate = table.Column<long>(nullable: true),
                    TemplateId = table.Column<Guid>(nullable: false),
                    TemplateName = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CollectionDetails", x => x.Id);
                });

            // Person summary rows. Unlike the place and item summaries, this table has no Name
            // column; a person is described by GivenName, Surname and Email. TemplateId is
            // required, while PlaceId and TagType may be null.
            migrationBuilder.CreateTable(
                name: "CPersonSummaryDtos",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreatedByUserId = table.Column<Guid>(nullable: true),
                    CreatedByUserFullName = table.Column<string>(nullable: true),
                    DateCreated = table.Column<long>(nullable: false),
                    LastModifiedByUserId = table.Column<Guid>(nullable: true),
                    LastModifiedByUserFullName = table.Column<string>(nullable: true),
                    DateLastModified = table.Column<long>(nullable: false),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    LastSyncOn = table.Column<long>(nullable: false),
                    TemplateId = table.Column<Guid>(nullable: false),
                    TemplateName = table.Column<string>(nullable: true),
                    TagNumber = table.Column<string>(nullable: true),
                    TagType = table.Column<int>(nullable: true),
                    GivenName = table.Column<string>(nullable: true),
                    Surname = table.Column<string>(nullable: true),
                    Email = table.Column<string>(nullable: true),
                    PlaceId = table.Column<Guid>(nullable: true),
                    PlaceName = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CPersonSummaryDtos", x => x.Id);
                });

            // Place summary rows that carry the parent place as an id plus a copied name.
            // ParentPlaceId has no foreign key, so the database neither checks that the parent
            // exists nor stops a place from naming itself. LeftBower and RightBower are required
            // ints on every row.
            migrationBuilder.CreateTable(
                name: "CPlaceSummaryDtos",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreatedByUserId = table.Column<Guid>(nullable: true),
                    CreatedByUserFullName = table.Column<string>(nullable: true),
                    DateCreated = table.Column<long>(nullable: false),
                    LastModifiedByUserId = table.Column<Guid>(nullable: true),
                    LastModifiedByUserFullName = table.Column<string>(nullable: true),
                    DateLastModified = table.Column<long>(nullable: false),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    LastSyncOn = table.Column<long>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    CenterLat = table.Column<double>(nullable: true),
                    CenterLong = table.Column<double>(nullable: true),
                    Priority = table.Column<int>(nullable: true),
                    ZoneColour = table.Column<string>(nullable: true),
                    TemplateId = table.Column<Guid>(nullable: false),
                    TemplateName = table.Column<string>(nullable: true),
                    TagNumber = table.Column<string>(nullable: true),
                    TagType = table.Column<int>(nullable: true),
                    ParentPlaceId = table.Column<Guid>(nullable: true),
                    ParentPlaceName = table.Column<string>(nullable: true),
                    LeftBower = table.Column<int>(nullable: false),
                    RightBower = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // EntityExtendedProperties.PlaceId references this key, and that is the only
                    // link into this table.
                    table.PrimaryKey("PK_CPlaceSummaryDtos", x => x.Id);
                });

            // Event type rows have no child tables, so Down can drop this table at any point.
            // EventScope is a required int, and ExternalReference is free nullable text with no
            // uniqueness.
            migrationBuilder.CreateTable(
                name: "EventTypeDetails",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreatedByUserId = table.Column<Guid>(nullable: true),
                    CreatedByUserFullName = table.Column<string>(nullable: true),
                    DateCreated = table.Column<long>(nullable: false),
                    LastModifiedByUserId = table.Column<Guid>(nullable: true),
                    LastModifiedByUserFullName = table.Column<string>(nullable: true),
                    DateLastModified = table.Column<long>(nullable: false),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    LastSyncOn = table.Column<long>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    EventScope = table.Column<int>(nullable: false),
                    ExternalReference = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventTypeDetails", x => x.Id);
                });

            // Full item record. It covers most of the summary's item columns and adds received,
            // sold and stocktake dates, an assigned place, a department, a parent item, SKU
            // barcode data and a template. As in the summary, related ids are plain Guid columns
            // with no foreign key, so ParentItemId can name an item that is absent from this
            // table.
            migrationBuilder.CreateTable(
                name: "ItemDetails",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreatedByUserId = table.Column<Guid>(nullable: true),
                    CreatedByUserFullName = table.Column<string>(nullable: true),
                    DateCreated = table.Column<long>(nullable: false),
                    LastModifiedByUserId = table.Column<Guid>(nullable: true),
                    LastModifiedByUserFullName = table.Column<string>(nullable: true),
                    DateLastModified = table.Column<long>(nullable: false),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    LastSyncOn = table.Column<long>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    Latitude = table.Column<double>(nullable: true),
                    Longitude = table.Column<double>(nullable: true),
                    DateLastMoved = table.Column<long>(nullable: true),
                    DateFirstReceived = table.Column<long>(nullable: true),
                    LastSoldAt = table.Column<long>(nullable: true),
                    LastStocktakeOn = table.Column<long>(nullable: true),
                    SkuId = table.Column<Guid>(nullable: false),
                    SkuName = table.Column<string>(nullable: true),
                    SkuType = table.Column<int>(nullable: false),
                    SkuNumber = table.Column<string>(nullable: true),
                    SkuBarcodeNumber = table.Column<string>(nullable: true),
                    SkuInnerQuantity = table.Column<int>(nullable: true),
                    UpperBound = table.Column<decimal>(nullable: true),
                    LowerBound = table.Column<decimal>(nullable: true),
                    PlaceId = table.Column<Guid>(nullable: false),
                    PlaceName = table.Column<string>(nullable: true),
                    PlaceLeftBower = table.Column<int>(nullable: false),
                    PlaceRightBower = table.Column<int>(nullable: false),
                    AssignedPlaceId = table.Column<Guid>(nullable: true),
                    AssignedPlaceName = table.Column<string>(nullable: true),
                    DepartmentId = table.Column<Guid>(nullable: true),
                    DepartmentName = table.Column<string>(nullable: true),
                    ParentItemId = table.Column<Guid>(nullable: true),
                    ParentItemName = table.Column<string>(nullable: true),
                    TagId = table.Column<Guid>(nullable: true),
                    TagNumber = table.Column<string>(nullable: true),
                    TagType = table.Column<int>(nullable: true),
                    PersonId = table.Column<Guid>(nullable: true),
                    PersonName = table.Column<string>(nullable: true),
                    Thumbnail = table.Column<string>(nullable: true),
                    MediaFriendlyName = table.Column<string>(nullable: true),
                    State = table.Column<int>(nullable: true),
                    Quantity = table.Column<decimal>(nullable: false),
                    Multiplier = table.Column<decimal>(nullable: true),
                    AssetNumber = table.Column<string>(nullable: true),
                    UnitCost = table.Column<decimal>(nullable: true),
                    IsSkuLevelCost = table.Column<bool>(nullable: false),
                    Description = table.Column<string>(nullable: true),
                    TemplateId = table.Column<Guid>(nullable: true),
                    TemplateName = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // ItemDetails is the principal for three child tables: ItemExtendedProperties,
                    // Tags and Media. Deleting one item detail row cascades to all three, and
                    // through ItemExtendedProperties on to EpOptions. For example, an item with
                    // two properties of three options each loses 2 + 6 = 8 rows, plus its tags and
                    // media.
                    table.PrimaryKey("PK_ItemDetails", x => x.Id);
                });

            // Full person record. PlaceId, AssignedPlaceId and DepartmentId are optional Guids
            // with no foreign key. TimeZone is nullable text whose format the schema does not
            // enforce.
            migrationBuilder.CreateTable(
                name: "PersonDetails",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreatedByUserId = table.Column<Guid>(nullable: true),
                    CreatedByUserFullName = table.Column<string>(nullable: true),
                    DateCreated = table.Column<long>(nullable: false),
                    LastModifiedByUserId = table.Column<Guid>(nullable: true),
                    LastModifiedByUserFullName = table.Column<string>(nullable: true),
                    DateLastModified = table.Column<long>(nullable: false),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    LastSyncOn = table.Column<long>(nullable: false),
                    GivenName = table.Column<string>(nullable: true),
                    Surname = table.Column<string>(nullable: true),
                    Email = table.Column<string>(nullable: true),
                    TemplateId = table.Column<Guid>(nullable: false),
                    TemplateName = table.Column<string>(nullable: true),
                    TagNumber = table.Column<string>(nullable: true),
                    TagType = table.Column<int>(nullable: true),
                    PlaceId = table.Column<Guid>(nullable: true),
                    PlaceName = table.Column<string>(nullable: true),
                    AssignedPlaceId = table.Column<Guid>(nullable: true),
                    AssignedPlaceName = table.Column<string>(nullable: true),
                    DepartmentId = table.Column<Guid>(nullable: true),
                    DepartmentName = table.Column<string>(nullable: true),
                    TimeZone = table.Column<string>(nullable: true),
                    Thumbnail = table.Column<string>(nullable: true),
                    MediaFriendlyName = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // This key is the parent of Tags, Media and the PersonDetailDtoId link of
                    // EntityExtendedProperties. Each of those cascades, so one delete here clears
                    // all three kinds of child row.
                    table.PrimaryKey("PK_PersonDetails", x => x.Id);
                });

            // Full place record. It is the principal with the most children in this schema:
            // EntityExtendedProperties, PlaceGeoCoordinates, Tags and Media all point at its key.
            // Its parent place is again only an id and a name.
            migrationBuilder.CreateTable(
                name: "PlaceDetails",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreatedByUserId = table.Column<Guid>(nullable: true),
                    CreatedByUserFullName = table.Column<string>(nullable: true),
                    DateCreated = table.Column<long>(nullable: false),
                    LastModifiedByUserId = table.Column<Guid>(nullable: true),
                    LastModifiedByUserFullName = table.Column<string>(nullable: true),
                    DateLastModified = table.Column<long>(nullable: false),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    LastSyncOn = table.Column<long>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    CenterLat = table.Column<double>(nullable: true),
                    CenterLong = table.Column<double>(nullable: true),
                    Priority = table.Column<int>(nullable: true),
                    ZoneColour = table.Column<string>(nullable: true),
                    TemplateId = table.Column<Guid>(nullable: false),
                    TemplateName = table.Column<string>(nullable: true),
                    TagNumber = table.Column<string>(nullable: true),
                    TagType = table.Column<int>(nullable: true),
                    ParentPlaceId = table.Column<Guid>(nullable: true),
                    ParentPlaceName = table.Column<string>(nullable: true),
                    LeftBower = table.Column<int>(nullable: false),
                    RightBower = table.Column<int>(nullable: false),
                    Thumbnail = table.Column<string>(nullable: true),
                    MediaFriendlyName = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // Because four child tables reference PlaceDetails, Down drops it only after
                    // all of them are gone.
                    table.PrimaryKey("PK_PlaceDetails", x => x.Id);
                });

            // Reason rows are standalone, like event types. ReasonCode and ReasonNumber are both
            // nullable text without a unique index, so the database accepts duplicate codes. Scope
            // is a required int.
            migrationBuilder.CreateTable(
                name: "ReasonDetails",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreatedByUserId = table.Column<Guid>(nullable: true),
                    CreatedByUserFullName = table.Column<string>(nullable: true),
                    DateCreated = table.Column<long>(nullable: false),
                    LastModifiedByUserId = table.Column<Guid>(nullable: true),
                    LastModifiedByUserFullName = table.Column<string>(nullable: true),
                    DateLastModified = table.Column<long>(nullable: false),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    LastSyncOn = table.Column<long>(nullable: false),
                    ReasonCode = table.Column<string>(nullable: true),
                    Scope = table.Column<int>(nullable: false),
                    Description = table.Column<string>(nullable: true),
                    ReasonNumber = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReasonDetails", x => x.Id);
                });

            // Holds only a key and a required LastMaintenanceDate number. Nothing in the schema
            // limits it to one row, so code that expects a single record has to choose among
            // whatever rows exist.
            migrationBuilder.CreateTable(
                name: "RepoMaintenanceRecords",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    LastMaintenanceDate = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RepoMaintenanceRecords", x => x.Id);
                });

            // Sync bookkeeping keyed by Guid rather than by EntityName. EntityName is nullable and
            // not unique, so two rows may carry the same name. LastSyncDate must always hold a
            // number, while LastCachedDate stays null until something writes it.
            migrationBuilder.CreateTable(
                name: "RepoSyncRecords",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    EntityName = table.Column<string>(nullable: true),
                    LastSyncDate = table.Column<long>(nullable: false),
                    LastCachedDate = table.Column<long>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RepoSyncRecords", x => x.Id);
                });

            // SKU record with classification ids and names, prices, dates and encoding data. Most
            // related ids are optional Guids with no foreign key; InnerSkuId is the exception and
            // points back into this same table. IsSkuLevelCost is nullable here but required on
            // both item tables, so copying it into an item row needs a value for the null case.
            migrationBuilder.CreateTable(
                name: "SkuDetails",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreatedByUserId = table.Column<Guid>(nullable: true),
                    CreatedByUserFullName = table.Column<string>(nullable: true),
                    DateCreated = table.Column<long>(nullable: false),
                    LastModifiedByUserId = table.Column<Guid>(nullable: true),
                    LastModifiedByUserFullName = table.Column<string>(nullable: true),
                    DateLastModified = table.Column<long>(nullable: false),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    LastSyncOn = table.Column<long>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    TemplateId = table.Column<Guid>(nullable: false),
                    TemplateName = table.Column<string>(nullable: true),
                    CompanyPrefix = table.Column<string>(nullable: true),
                    ItemReference = table.Column<string>(nullable: true),
                    Indicator = table.Column<string>(nullable: true),
                    CustomPrefix = table.Column<string>(nullable: true),
                    SkuNumber = table.Column<string>(nullable: true),
                    BarcodeNumber = table.Column<string>(nullable: true),
                    ExternalRef = table.Column<string>(nullable: true),
                    SkuEncodingType = table.Column<int>(nullable: false),
                    InnerQuantity = table.Column<int>(nullable: true),
                    UpperBound = table.Column<decimal>(nullable: true),
                    LowerBound = table.Column<decimal>(nullable: true),
                    AutoCreate = table.Column<bool>(nullable: false),
                    IsSkuLevelCost = table.Column<bool>(nullable: true),
                    UnitCost = table.Column<decimal>(nullable: true),
                    SkuType = table.Column<int>(nullable: false),
                    ItemCode = table.Column<string>(nullable: true),
                    Thumbnail = table.Column<string>(nullable: true),
                    MediaFriendlyName = table.Column<string>(nullable: true),
                    DefaultLabelTemplateId = table.Column<Guid>(nullable: true),
                    DefaultLabelTemplateName = table.Column<string>(nullable: true),
                    MerchandiseDepartmentId = table.Column<Guid>(nullable: true),
                    MerchandiseDepartmentName = table.Column<string>(nullable: true),
                    CategoryId = table.Column<Guid>(nullable: true),
                    CategoryName = table.Column<string>(nullable: true),
                    BrandId = table.Column<Guid>(nullable: true),
                    BrandName = table.Column<string>(nullable: true),
                    ProductFamilyId = table.Column<Guid>(nullable: true),
                    ProductFamilyName = table.Column<string>(nullable: true),
                    StyleId = table.Column<Guid>(nullable: true),
                    StyleName = table.Column<string>(nullable: true),
                    SeasonId = table.Column<Guid>(nullable: true),
                    SeasonName = table.Column<string>(nullable: true),
                    PrimarySupplierId = table.Column<Guid>(nullable: true),
                    PrimarySupplierName = table.Column<string>(nullable: true),
                    SizeId = table.Column<Guid>(nullable: true),
                    SizeName = table.Column<string>(nullable: true),
                    ColourId = table.Column<Guid>(nullable: true),
                    ColourName = table.Column<string>(nullable: true),
                    Gender = table.Column<int>(nullable: true),
                    LifecycleState = table.Column<int>(nullable: true),
                    RetailPrice = table.Column<decimal>(nullable: true),
                    SalePrice = table.Column<decimal>(nullable: true),
                    MemberPrice = table.Column<decimal>(nullable: true),
                    PriceEffectiveFrom = table.Column<long>(nullable: true),
                    FirstReceivedAt = table.Column<long>(nullable: true),
                    LastSoldAt = table.Column<long>(nullable: true),
                    InnerSkuId = table.Column<Guid>(nullable: true)
                },
                constraints: table =>
                {
                    // The self-reference is declared inside this table's own constraints, so it
                    // depends on no earlier table and is created in the same step as the key it
                    // refers to.
                    table.PrimaryKey("PK_SkuDetails", x => x.Id);
                    // Cascade on a self-reference chains. If SKU B has InnerSkuId set to A and SKU
                    // C has InnerSkuId set to B, deleting A deletes B and then C. Each of them
                    // also loses its media, barcodes and extended properties. A null InnerSkuId
                    // points at no SKU and is never reached by this cascade.
                    table.ForeignKey(
                        name: "FK_SkuDetails_SkuDetails_InnerSkuId",
                        column: x => x.InnerSkuId,
                        principalTable: "SkuDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Template rows hold only a name and an optional int TemplateType beyond the shared
            // audit columns. TemplateExtendedProperties is the one table that references this key.
            migrationBuilder.CreateTable(
                name: "TemplateDetails",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreatedByUserId = table.Column<Guid>(nullable: true),
                    CreatedByUserFullName = table.Column<string>(nullable: true),
                    DateCreated = table.Column<long>(nullable: false),
                    LastModifiedByUserId = table.Column<Guid>(nullable: true),
                    LastModifiedByUserFullName = table.Column<string>(nullable: true),
                    DateLastModified = table.Column<long>(nullable: false),
                    EntityVersionNo = table.Column<long>(nullable: false),
                    LastSyncOn = table.Column<long>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    TemplateType = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TemplateDetails", x => x.Id);
                });

            // A permission row can point at an authenticated user, an agent, both or neither,
            // because both foreign key columns are nullable and no check constraint picks one.
            // ModuleName is nullable text and PermissionLevel is a required int. Nothing stops two
            // rows from naming the same module for the same owner.
            migrationBuilder.CreateTable(
                name: "Permissions",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ModuleName = table.Column<string>(nullable: true),
                    PermissionLevel = table.Column<int>(nullable: false),
                    AuthenticatedUserId = table.Column<Guid>(nullable: true),
                    AuthenticatedAgentId = table.Column<Guid>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Permissions", x => x.Id);
                    // Deleting an agent row deletes every permission row whose
                    // AuthenticatedAgentId matches it.
                    table.ForeignKey(
                        name: "FK_Permissions_AuthenticatedAgents_AuthenticatedAgentId",
                        column: x => x.AuthenticatedAgentId,
                        principalTable: "AuthenticatedAgents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // The same rule applies to users: removing a user row removes its permissions,
                    // so no permission is left pointing at a missing user. A row linked to both a
                    // user and an agent goes when either one is deleted.
                    table.ForeignKey(
                        name: "FK_Permissions_AuthenticatedUsers_AuthenticatedUserId",
                        column: x => x.AuthenticatedUserId,
                        principalTable: "AuthenticatedUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Extended property values attached to a full item record. The property's name,
            // grouping, order, data type and required flag are copied into each row beside
            // ExtendedPropertyId. OrderNo is a required int with no uniqueness, so two rows can
            // share a position.
            migrationBuilder.CreateTable(
                name: "ItemExtendedProperties",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ExtendedPropertyId = table.Column<Guid>(nullable: false),
                    Value = table.Column<string>(nullable: true),
                    Name = table.Column<string>(nullable: true),
                    IsRequired = table.Column<bool>(nullable: false),
                    DataType = table.Column<int>(nullable: true),
                    IsSkuLevelProperty = table.Column<bool>(nullable: false),
                    Grouping = table.Column<string>(nullable: true),
                    OrderNo = table.Column<int>(nullable: false),
                    ItemDetailDtoId = table.Column<Guid>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ItemExtendedProperties", x => x.Id);
                    // A property row whose ItemDetailDtoId is null belongs to no item, and no
                    // cascade here removes it.
                    table.ForeignKey(
                        name: "FK_ItemExtendedProperties_ItemDetails_ItemDetailDtoId",
                        column: x => x.ItemDetailDtoId,
                        principalTable: "ItemDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // One table stores extended properties for several owners, split by a required
            // Discriminator string, so every row must name its type. It has seven nullable foreign
            // keys: three to the collection, place and person detail tables, and four to the
            // summary tables, including items. A row may therefore be attached from the detail
            // side, the summary side or both.
            migrationBuilder.CreateTable(
                name: "EntityExtendedProperties",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ExtendedPropertyId = table.Column<Guid>(nullable: false),
                    Value = table.Column<string>(nullable: true),
                    TemplateType = table.Column<string>(nullable: true),
                    ExtendedPropertyName = table.Column<string>(nullable: true),
                    ExtendedPropertyDescription = table.Column<string>(nullable: true),
                    TemplateExtendedPropertyIsRequired = table.Column<bool>(nullable: false),
                    ExtendedPropertyDataType = table.Column<int>(nullable: true),
                    Grouping = table.Column<string>(nullable: true),
                    OrderNo = table.Column<int>(nullable: false),
                    CollectionDetailDtoId = table.Column<Guid>(nullable: true),
                    PlaceDetailDtoId = table.Column<Guid>(nullable: true),
                    PersonDetailDtoId = table.Column<Guid>(nullable: true),
                    Discriminator = table.Column<string>(nullable: false),
                    ItemId = table.Column<Guid>(nullable: true),
                    PlaceId = table.Column<Guid>(nullable: true),
                    PersonId = table.Column<Guid>(nullable: true),
                    CollectionId = table.Column<Guid>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EntityExtendedProperties", x => x.Id);
                    // Deleting a collection detail row removes the property rows linked by
                    // CollectionDetailDtoId. Rows linked only through CollectionId stay until
                    // their summary row is deleted.
                    table.ForeignKey(
                        name: "FK_EntityExtendedProperties_CollectionDetails_CollectionDetailDtoId",
                        column: x => x.CollectionDetailDtoId,
                        principalTable: "CollectionDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // This is the summary-side link for collections. It and the next three keys
                    // use the short column names CollectionId, ItemId, PersonId and PlaceId, while
                    // the detail-side links use the DtoId names.
                    table.ForeignKey(
                        name: "FK_EntityExtendedProperties_CCollectionSummaryDtos_CollectionId",
                        column: x => x.CollectionId,
                        principalTable: "CCollectionSummaryDtos",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // In this table, items are linked only through their summary table; full item
                    // records keep their properties in ItemExtendedProperties instead.
                    table.ForeignKey(
                        name: "FK_EntityExtendedProperties_CItemSummaryDtos_ItemId",
                        column: x => x.ItemId,
                        principalTable: "CItemSummaryDtos",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // The summary-side person link cascades independently of the detail-side
                    // person link further down.
                    table.ForeignKey(
                        name: "FK_EntityExtendedProperties_CPersonSummaryDtos_PersonId",
                        column: x => x.PersonId,
                        principalTable: "CPersonSummaryDtos",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Place summaries attach properties here, separately from the PlaceDetailDtoId
                    // link to full place records.
                    table.ForeignKey(
                        name: "FK_EntityExtendedProperties_CPlaceSummaryDtos_PlaceId",
                        column: x => x.PlaceId,
                        principalTable: "CPlaceSummaryDtos",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // A property row linked to both a person detail and a person summary row is
                    // deleted when either parent goes, because each foreign key cascades on its
                    // own.
                    table.ForeignKey(
                        name: "FK_EntityExtendedProperties_PersonDetails_PersonDetailDtoId",
                        column: x => x.PersonDetailDtoId,
                        principalTable: "PersonDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // This is the detail-side place link. A delete on PlaceDetails reaches this
                    // table as well as PlaceGeoCoordinates, Tags and Media.
                    table.ForeignKey(
                        name: "FK_EntityExtendedProperties_PlaceDetails_PlaceDetailDtoId",
                        column: x => x.PlaceDetailDtoId,
                        principalTable: "PlaceDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Coordinate points for a full place record, each with a required Latitude, Longitude
            // and SequenceNumber. No unique constraint covers PlaceDetailDtoId together with
            // SequenceNumber, so the database accepts two points with the same number for one
            // place.
            migrationBuilder.CreateTable(
                name: "PlaceGeoCoordinates",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    Latitude = table.Column<double>(nullable: false),
                    Longitude = table.Column<double>(nullable: false),
                    SequenceNumber = table.Column<int>(nullable: false),
                    PlaceDetailDtoId = table.Column<Guid>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlaceGeoCoordinates", x => x.Id);
                    // Removing the place detail row removes all of its coordinate points in the
                    // same delete.
                    table.ForeignKey(
                        name: "FK_PlaceGeoCoordinates_PlaceDetails_PlaceDetailDtoId",
                        column: x => x.PlaceDetailDtoId,
                        principalTable: "PlaceDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // A tag can belong to an item, person or place detail row. All three owner columns are
            // nullable and independent, so the schema allows a tag with several owners or with
            // none. TagNumber has no unique index.
            migrationBuilder.CreateTable(
                name: "Tags",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    TagType = table.Column<int>(nullable: true),
                    TagNumber = table.Column<string>(nullable: true),
                    ItemDetailDtoId = table.Column<Guid>(nullable: true),
                    PersonDetailDtoId = table.Column<Guid>(nullable: true),
                    PlaceDetailDtoId = table.Column<Guid>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Tags", x => x.Id);
                    // Deleting an item detail row deletes the tags pointing at it. The person and
                    // place links below behave the same way.
                    table.ForeignKey(
                        name: "FK_Tags_ItemDetails_ItemDetailDtoId",
                        column: x => x.ItemDetailDtoId,
                        principalTable: "ItemDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Tags_PersonDetails_PersonDetailDtoId",
                        column: x => x.PersonDetailDtoId,
                        principalTable: "PersonDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Tags_PlaceDetails_PlaceDetailDtoId",
                        column: x => x.PlaceDetailDtoId,
                        principalTable: "PlaceDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Media rows for items, persons, places and SKUs share one table, split by a required
            // Discriminator string. IsSkuMedia is nullable, which lets rows of types that do not
            // use it leave it empty. IsPrimaryImage is required, but nothing in the schema limits
            // an owner to one primary image.
            migrationBuilder.CreateTable(
                name: "Media",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    FriendlyFileName = table.Column<string>(nullable: true),
                    MediaUrl = table.Column<string>(nullable: true),
                    ThumbnailUrl = table.Column<string>(nullable: true),
                    UserDescription = table.Column<string>(nullable: true),
                    IsPrimaryImage = table.Column<bool>(nullable: false),
                    MediaType = table.Column<int>(nullable: false),
                    ItemDetailDtoId = table.Column<Guid>(nullable: true),
                    PersonDetailDtoId = table.Column<Guid>(nullable: true),
                    PlaceDetailDtoId = table.Column<Guid>(nullable: true),
                    SkuDetailDtoId = table.Column<Guid>(nullable: true),
                    Discriminator = table.Column<string>(nullable: false),
                    IsSkuMedia = table.Column<bool>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Media", x => x.Id);
                    // Media linked to an item detail row is removed with that row.
                    table.ForeignKey(
                        name: "FK_Media_ItemDetails_ItemDetailDtoId",
                        column: x => x.ItemDetailDtoId,
                        principalTable: "ItemDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Media_PersonDetails_PersonDetailDtoId",
                        column: x => x.PersonDetailDtoId,
                        principalTable: "PersonDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Media_PlaceDetails_PlaceDetailDtoId",
                        column: x => x.PlaceDetailDtoId,
                        principalTable: "PlaceDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // This SKU link is the only media owner outside the item, person and place
                    // detail tables. It ties media into the SkuDetails cascade chain, so a deleted
                    // inner SKU takes the media of every SKU that depends on it.
                    table.ForeignKey(
                        name: "FK_Media_SkuDetails_SkuDetailDtoId",
                        column: x => x.SkuDetailDtoId,
                        principalTable: "SkuDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Extra barcode numbers for a SKU, one per row, alongside the single BarcodeNumber
            // column on SkuDetails. BarcodeNumber here is nullable and not unique.
            migrationBuilder.CreateTable(
                name: "SkuBarcodeDto",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    BarcodeNumber = table.Column<string>(nullable: true),
                    SkuDetailDtoId = table.Column<Guid>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SkuBarcodeDto", x => x.Id);
                    // Deleting a SKU removes its barcode rows. Down later relies on dropping this
                    // table before SkuDetails.
                    table.ForeignKey(
                        name: "FK_SkuBarcodeDto_SkuDetails_SkuDetailDtoId",
                        column: x => x.SkuDetailDtoId,
                        principalTable: "SkuDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Extended property values for a SKU. They have the same copied name, required flag,
            // data type, grouping and order as the item version, plus IsSkuLevelProperty.
            migrationBuilder.CreateTable(
                name: "SkuExtendedProperties",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ExtendedPropertyId = table.Column<Guid>(nullable: false),
                    IsSkuLevelProperty = table.Column<bool>(nullable: false),
                    Value = table.Column<string>(nullable: true),
                    ExtendedPropertyName = table.Column<string>(nullable: true),
                    ExtendedPropertyIsRequired = table.Column<bool>(nullable: false),
                    ExtendedPropertyDataType = table.Column<int>(nullable: true),
                    Grouping = table.Column<string>(nullable: true),
                    OrderNo = table.Column<int>(nullable: false),
                    SkuDetailDtoId = table.Column<Guid>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SkuExtendedProperties", x => x.Id);
                    // A SKU delete, including one reached through the InnerSkuId chain, removes
                    // these rows and then the EpOptions that point at them.
                    table.ForeignKey(
                        name: "FK_SkuExtendedProperties_SkuDetails_SkuDetailDtoId",
                        column: x => x.SkuDetailDtoId,
                        principalTable: "SkuDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Extended property definitions for templates. TemplateId is a required Guid with no
            // foreign key, while the nullable TemplateDetailDtoId carries the cascade, so the
            // database does not keep the two equal.
            migrationBuilder.CreateTable(
                name: "TemplateExtendedProperties",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ExtendedPropertyId = table.Column<Guid>(nullable: false),
                    ExtendedPropertyName = table.Column<string>(nullable: true),
                    ExtendedPropertyDescription = table.Column<string>(nullable: true),
                    ExtendedPropertyDataType = table.Column<int>(nullable: true),
                    TemplateExtendedPropertyIsRequired = table.Column<bool>(nullable: false),
                    TemplateId = table.Column<Guid>(nullable: false),
                    Grouping = table.Column<string>(nullable: true),
                    OrderNo = table.Column<int>(nullable: false),
                    TemplateDetailDtoId = table.Column<Guid>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TemplateExtendedProperties", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TemplateExtendedProperties_TemplateDetails_TemplateDetailDtoId",
                        column: x => x.TemplateDetailDtoId,
                        principalTable: "TemplateDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Option values for extended properties. This table is created last because its four
            // nullable foreign keys reach all four property tables. An option row is deleted when
            // any one of its linked property rows is deleted.
            migrationBuilder.CreateTable(
                name: "EpOptions",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    UserDefinedId = table.Column<string>(nullable: true),
                    Value = table.Column<string>(nullable: true),
                    ReadEntityExtendedPropertyDtoId = table.Column<Guid>(nullable: true),
                    ReadItemExtendedPropertyDtoId = table.Column<Guid>(nullable: true),
                    ReadSkuExtendedPropertyDtoId = table.Column<Guid>(nullable: true),
                    TemplateExtendedPropertyDtoId = table.Column<Guid>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EpOptions", x => x.Id);
                    // An option linked to an entity property row goes when that property row goes,
                    // including when an owning collection, place, person or summary row is deleted
                    // further up.
                    table.ForeignKey(
                        name: "FK_EpOptions_EntityExtendedProperties_ReadEntityExtendedPropertyDtoId",
                        column: x => x.ReadEntityExtendedPropertyDtoId,
                        principalTable: "EntityExtendedProperties",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // This path runs item detail, then item property, then option.
                    table.ForeignKey(
                        name: "FK_EpOptions_ItemExtendedProperties_ReadItemExtendedPropertyDtoId",
                        column: x => x.ReadItemExtendedPropertyDtoId,
                        principalTable: "ItemExtendedProperties",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // This path runs SKU, then SKU property, then option, and also fires through
                    // the InnerSkuId chain.
                    table.ForeignKey(
                        name: "FK_EpOptions_SkuExtendedProperties_ReadSkuExtendedPropertyDtoId",
                        column: x => x.ReadSkuExtendedPropertyDtoId,
                        principalTable: "SkuExtendedProperties",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Template options are removed with their template property, which is in turn
                    // removed with its template detail row.
                    table.ForeignKey(
                        name: "FK_EpOptions_TemplateExtendedProperties_TemplateExtendedPropertyDtoId",
                        column: x => x.TemplateExtendedPropertyDtoId,
                        principalTable: "TemplateExtendedProperties",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Index creation starts only after every table exists. Each of the twenty-six foreign
            // key columns created above gets exactly one non-unique index, named after its table
            // and column. These indexes back the child lookups that the cascade deletes above
            // perform.
            migrationBuilder.CreateIndex(
                name: "IX_EntityExtendedProperties_CollectionDetailDtoId",
                table: "EntityExtendedProperties",
                column: "CollectionDetailDtoId");

            migrationBuilder.CreateIndex(
                name: "IX_EntityExtendedProperties_CollectionId",
                table: "EntityExtendedProperties",
                column: "CollectionId");

            migrationBuilder.CreateIndex(
                name: "IX_EntityExtendedProperties_ItemId",
                table: "EntityExtendedProperties",
                column: "ItemId");

            migrationBuilder.CreateIndex(
                name: "IX_EntityExtendedProperties_PersonId",
                table: "EntityExtendedProperties",
                column: "PersonId");

            migrationBuilder.CreateIndex(
                name: "IX_EntityExtendedProperties_PlaceId",
                table: "EntityExtendedProperties",
                column: "PlaceId");

            // Both the summary-side and the detail-side person links are indexed, so either
            // cascade can find its property rows.
            migrationBuilder.CreateIndex(
                name: "IX_EntityExtendedProperties_PersonDetailDtoId",
                table: "EntityExtendedProperties",
                column: "PersonDetailDtoId");

            migrationBuilder.CreateIndex(
                name: "IX_EntityExtendedProperties_PlaceDetailDtoId",
                table: "EntityExtendedProperties",
                column: "PlaceDetailDtoId");

            // The four EpOptions links each get their own index, because any one of them can
            // trigger a delete of an option row.
            migrationBuilder.CreateIndex(
                name: "IX_EpOptions_ReadEntityExtendedPropertyDtoId",
                table: "EpOptions",
                column: "ReadEntityExtendedPropertyDtoId");

            migrationBuilder.CreateIndex(
                name: "IX_EpOptions_ReadItemExtendedPropertyDtoId",
                table: "EpOptions",
                column: "ReadItemExtendedPropertyDtoId");

            migrationBuilder.CreateIndex(
                name: "IX_EpOptions_ReadSkuExtendedPropertyDtoId",
                table: "EpOptions",
                column: "ReadSkuExtendedPropertyDtoId");

            migrationBuilder.CreateIndex(
                name: "IX_EpOptions_TemplateExtendedPropertyDtoId",
                table: "EpOptions",
                column: "TemplateExtendedPropertyDtoId");

            // This index serves finding or cascading the property rows of one item detail row.
            migrationBuilder.CreateIndex(
                name: "IX_ItemExtendedProperties_ItemDetailDtoId",
                table: "ItemExtendedProperties",
                column: "ItemDetailDtoId");

            // Media gets four indexes, one for each nullable owner column.
            migrationBuilder.CreateIndex(
                name: "IX_Media_ItemDetailDtoId",
                table: "Media",
                column: "ItemDetailDtoId");

            migrationBuilder.CreateIndex(
                name: "IX_Media_PersonDetailDtoId",
                table: "Media",
                column: "PersonDetailDtoId");

            migrationBuilder.CreateIndex(
                name: "IX_Media_PlaceDetailDtoId",
                table: "Media",
                column: "PlaceDetailDtoId");

            migrationBuilder.CreateIndex(
                name: "IX_Media_SkuDetailDtoId",
                table: "Media",
                column: "SkuDetailDtoId");

            // Permissions is indexed on both owner columns. Neither index is unique, so one user
            // or agent can hold many permission rows.
            migrationBuilder.CreateIndex(
                name: "IX_Permissions_AuthenticatedAgentId",
                table: "Permissions",
                column: "AuthenticatedAgentId");

            migrationBuilder.CreateIndex(
                name: "IX_Permissions_AuthenticatedUserId",
                table: "Permissions",
                column: "AuthenticatedUserId");

            // This index covers only the place column, not SequenceNumber, so ordering a place's
            // points still sorts the matched rows.
            migrationBuilder.CreateIndex(
                name: "IX_PlaceGeoCoordinates_PlaceDetailDtoId",
                table: "PlaceGeoCoordinates",
                column: "PlaceDetailDtoId");

            migrationBuilder.CreateIndex(
                name: "IX_SkuBarcodeDto_SkuDetailDtoId",
                table: "SkuBarcodeDto",
                column: "SkuDetailDtoId");

            // The self-referencing SKU key is indexed like any other, so finding the SKUs that
            // name a given InnerSkuId can use it during a cascade.
            migrationBuilder.CreateIndex(
                name: "IX_SkuDetails_InnerSkuId",
                table: "SkuDetails",
                column: "InnerSkuId");

            migrationBuilder.CreateIndex(
                name: "IX_SkuExtendedProperties_SkuDetailDtoId",
                table: "SkuExtendedProperties",
                column: "SkuDetailDtoId");

            // Tags gets one index for each of its three owner columns.
            migrationBuilder.CreateIndex(
                name: "IX_Tags_ItemDetailDtoId",
                table: "Tags",
                column: "ItemDetailDtoId");

            migrationBuilder.CreateIndex(
                name: "IX_Tags_PersonDetailDtoId",
                table: "Tags",
                column: "PersonDetailDtoId");

            migrationBuilder.CreateIndex(
                name: "IX_Tags_PlaceDetailDtoId",
                table: "Tags",
                column: "PlaceDetailDtoId");

            // This is the last index. TemplateId on this table is not indexed, because only the
            // foreign key column receives one.
            migrationBuilder.CreateIndex(
                name: "IX_TemplateExtendedProperties_TemplateDetailDtoId",
                table: "TemplateExtendedProperties",
                column: "TemplateDetailDtoId");
        }

        /// <summary>
        /// Drops every table Up creates, each exactly once, with no separate index drops because a
        /// table's indexes go with it. The order is child before parent: request tables and
        /// childless tables first, then EpOptions, then the four property tables, then the entity,
        /// summary and login tables they point at.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The eight request tables have no foreign keys in either direction, so dropping them
            // first cannot conflict with any reference.
            migrationBuilder.DropTable(
                name: "CachedCollectionRequests");

            migrationBuilder.DropTable(
                name: "CachedEventTypeRequests");

            migrationBuilder.DropTable(
                name: "CachedItemRequests");

            migrationBuilder.DropTable(
                name: "CachedPersonRequests");

            migrationBuilder.DropTable(
                name: "CachedPlaceRequests");

            migrationBuilder.DropTable(
                name: "CachedReasonRequests");

            migrationBuilder.DropTable(
                name: "CachedSkuRequests");

            migrationBuilder.DropTable(
                name: "CachedTemplateRequests");

            // EpOptions has to go before EntityExtendedProperties, ItemExtendedProperties,
            // SkuExtendedProperties and TemplateExtendedProperties. In a database that enforces
            // foreign keys, a referenced table cannot be dropped while this one still points at
            // it.
            migrationBuilder.DropTable(
                name: "EpOptions");

            migrationBuilder.DropTable(
                name: "EventTypeDetails");

            // Media is dropped before ItemDetails, PersonDetails, PlaceDetails and SkuDetails,
            // since it references all four.
            migrationBuilder.DropTable(
                name: "Media");

            // Permissions is dropped here so that AuthenticatedAgents and AuthenticatedUsers are
            // no longer referenced when their turn comes.
            migrationBuilder.DropTable(
                name: "Permissions");

            // Coordinate points are removed before their parent table PlaceDetails.
            migrationBuilder.DropTable(
                name: "PlaceGeoCoordinates");

            migrationBuilder.DropTable(
                name: "ReasonDetails");

            migrationBuilder.DropTable(
                name: "RepoMaintenanceRecords");

            migrationBuilder.DropTable(
                name: "RepoSyncRecords");

            // Tags references the item, person and place detail tables, so it has to be gone
            // before any of them is dropped.
            migrationBuilder.DropTable(
                name: "Tags");

            // EntityExtendedProperties references three detail tables and four summary tables, and
            // EpOptions is already gone, so it can be dropped now, ahead of all seven.
            migrationBuilder.DropTable(
                name: "EntityExtendedProperties");

            migrationBuilder.DropTable(
                name: "ItemExtendedProperties");

            migrationBuilder.DropTable(
                name: "SkuExtendedProperties");

            migrationBuilder.DropTable(
                name: "TemplateExtendedProperties");

            // The two login tables are unreferenced once Permissions is dropped.
            migrationBuilder.DropTable(
                name: "AuthenticatedAgents");

            migrationBuilder.DropTable(
                name: "AuthenticatedUsers");

            // Collection detail and summary tables become free once EntityExtendedProperties is
            // dropped.
            migrationBuilder.DropTable(
                name: "CollectionDetails");

            migrationBuilder.DropTable(
                name: "CCollectionSummaryDtos");

            // The item summary table lost its only child, EntityExtendedProperties, a few steps
            // earlier.
            migrationBuilder.DropTable(
                name: "CItemSummaryDtos");

            migrationBuilder.DropTable(
                name: "CPersonSummaryDtos");

            migrationBuilder.DropTable(
                name: "CPlaceSummaryDtos");

            migrationBuilder.DropTable(
                name: "PersonDetails");

            migrationBuilder.DropTable(
                name: "PlaceDetails");

            // ItemDetails comes after ItemExtendedProperties, Tags and Media, the three tables
            // that pointed at it.
            migrationBuilder.DropTable(
                name: "ItemDetails");

            // SkuBarcodeDto is dropped before SkuDetails because it is the last table still
            // referencing SKU rows from outside.
            migrationBuilder.DropTable(
                name: "SkuBarcodeDto");

            // The InnerSkuId self-reference leaves with the table itself, so no row order matters
            // inside this drop.
            migrationBuilder.DropTable(
                name: "SkuDetails");

            // TemplateDetails is dropped last; its only child, TemplateExtendedProperties, was
            // removed earlier in this method.
            migrationBuilder.DropTable(
                name: "TemplateDetails");
        }
    }
}
