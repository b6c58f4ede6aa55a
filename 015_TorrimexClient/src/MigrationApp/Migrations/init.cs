using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace MigrationApp.Migrations
{
    public partial class init : Migration
    {
        /// <summary>
        /// Reverts this migration by dropping every table it manages. Any cached or locally stored
        /// rows are lost, and running Up again rebuilds only empty tables.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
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

            migrationBuilder.DropTable(
                name: "EpOptions");

            migrationBuilder.DropTable(
                name: "EventTypeDetails");

            migrationBuilder.DropTable(
                name: "Media");

            migrationBuilder.DropTable(
                name: "Permissions");

            migrationBuilder.DropTable(
                name: "PlaceGeoCoordinates");

            migrationBuilder.DropTable(
                name: "ReasonDetails");

            migrationBuilder.DropTable(
                name: "RepoMaintenanceRecords");

            migrationBuilder.DropTable(
                name: "RepoSyncRecords");

            migrationBuilder.DropTable(
                name: "Tags");

            // When one table holds a foreign key into another, it must be dropped first. In
            // SQLite, dropping a referenced table while foreign keys are enforced can fail if rows
            // still point at it. The extended-property tables therefore come before the detail
            // tables.
            migrationBuilder.DropTable(
                name: "EntityExtendedProperties");

            migrationBuilder.DropTable(
                name: "ItemExtendedProperties");

            migrationBuilder.DropTable(
                name: "SkuExtendedProperties");

            migrationBuilder.DropTable(
                name: "TemplateExtendedProperties");

            migrationBuilder.DropTable(
                name: "AuthenticatedAgents");

            migrationBuilder.DropTable(
                name: "AuthenticatedUsers");

            // The detail and summary tables are dropped last so that any tables referencing them
            // are already gone. Keep that ordering when adding or moving a DropTable call.
            migrationBuilder.DropTable(
                name: "CollectionDetails");

            migrationBuilder.DropTable(
                name: "CCollectionSummaryDtos");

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

            migrationBuilder.DropTable(
                name: "ItemDetails");

            migrationBuilder.DropTable(
                name: "SkuDetails");

            // After this call the database holds no tables from this migration.
            migrationBuilder.DropTable(
                name: "TemplateDetails");
        }
    }
}
