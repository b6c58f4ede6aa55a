/*
 * Sends bulk item imports to the server as a serialised FileUploadDto and reads back a
 * FileUploadResultDto. WebRepo builds the url under Api/FileImport and attaches fresh tokens. A
 * non-2xx answer is passed from IsAccepted to one of the two Handle overrides, and both throw, so
 * the caller sees an exception, never a false or empty result.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Services;
using Torrimex.Client.Model.Dto.InboundIntegrations;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Web repository for bulk imports (Api/FileImport). Server refusals become FileRepoExceptions.
    /// </summary>
    public class FileImportRepo : WebRepo, IFileImportRepo
    {
        /// <summary>
        /// Segment joined between the server location and "ImportItems" by BuildUrlAsync.
        /// </summary>
        private const string ServiceName = "Api/FileImport";

        public FileImportRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig, serverLocationService, serialiser, ServiceName)
        {
        }

        /// <summary>
        /// The DTO is serialised once, and the same text goes into any error raised for this call.
        /// A blank accepted body returns null.
        /// </summary>
        public async Task<FileUploadResultDto> ImportItems(FileUploadDto fileUploadDto) => await Post<FileUploadResultDto>(fileUploadDto, "ImportItems");

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // Used when the error body does not start with "[" or does not parse as server
            // messages; the whole upload payload ends up in the message.
            throw new FileRepoException(url + " -- " + payload + " -- " + await GetResponseString(responseMessage));
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // Keeps the server's messages and status code for callers that inspect them.
            throw new FileRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
