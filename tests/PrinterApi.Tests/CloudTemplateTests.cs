/*
 * Uploads two uniquely named templates through ILabelTemplateRepo, syncs the catalogue into
 * CloudTemplatesFolderPath, checks each file's content, then deletes the local copies. A second
 * sync must still succeed without restoring them. This shows that an unchanged catalogue downloads
 * nothing, even when files are missing locally.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto;
using Torrimex.Print.PrinterApi.Contract;
using Xunit;

namespace PrinterApi.Tests
{
    /// <summary>
    /// The cloud label template catalogue synced from the (stand-in) server.
    /// </summary>
    public class CloudTemplateTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer _server;

        public CloudTemplateTests(StandInServer server)
        {
            _server = server;
        }

        [Fact]
        public async Task CatalogueTemplatesLandInTheCloudFolderAndAnUnchangedCatalogueDownloadsNothing()
        {
            using (var pipeline = await _server.PipelineAsync())
            {
                var names = new[] { Guid.NewGuid().ToString("N") + ".lfpt", Guid.NewGuid().ToString("N") + ".lfpt" };
                var repo = pipeline.Container.Resolve<ILabelTemplateRepo>();
                foreach (var name in names)
                {
                    // The body is a small JSON object whose FormatString is the file name, so the
                    // content check after syncing can find that name in the file.
                    using (var file = new MemoryStream(Encoding.UTF8.GetBytes("{\"FormatString\":\"" + name + "\"}")))
                    {
                        Assert.True(await repo.UploadLabelTemplate(file, name, new UploadMediaDto()));
                    }
                }

                var sync = pipeline.Container.Resolve<ICloudLabelTemplateService>();
                var folder = pipeline.Container.Resolve<ILocalConfigService>().CloudTemplatesFolderPath;

                Assert.True(await sync.SyncLabelTemplateCatalogueAsync());
                foreach (var name in names)
                {
                    Assert.Contains(name, File.ReadAllText(Path.Combine(folder, name)));
                    // Deleting the local copy sets up the second sync: a file that came back would
                    // show a new download.
                    File.Delete(Path.Combine(folder, name));
                }

                Assert.True(await sync.SyncLabelTemplateCatalogueAsync());
                Assert.All(names, name => Assert.False(File.Exists(Path.Combine(folder, name))));
            }
        }
    }
}
