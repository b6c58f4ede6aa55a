using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Torrimex.Client.Context;

#nullable disable

namespace MigrationApp.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TorrimexClientContext))]
    [Migration("20261214154711_init")]
    public partial class init : Migration
    {
    }
}
