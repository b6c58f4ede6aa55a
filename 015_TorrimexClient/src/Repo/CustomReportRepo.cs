/*
 * Sends report print requests to the server's custom report service and saves the returned PDF
 * documents through the base WebRepo Download. The four export methods differ only in their
 * relative address and DTO type. Each one passes the DTO, the target path and an optional file
 * name to Download and returns its boolean result. The two Handle overrides always throw
 * CustomRepoException: one builds it from a raw HTTP response, the other from server messages and
 * a status code.
 */
namespace Torrimex.Client.Repo
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Contract.Config;
    using Contract.ErrorHandlers;
    using Contract.Http;
    using Contract.Repo;
    using Contract.Repo.Base;
    using Contract.Service;
    using Exceptions;
    using Model.Dto.CustomReport;
    using Model.RelativeUri;
    using Model.Responses;
    using Melvetor.Squid.Contract.Services;

    /// <summary>
    /// Repo for interfacing with the Torrimex Server's CustomReport endpoint
    /// </summary>
    public class CustomReportRepo : WebRepo, ICustomReportRepo
    {
        /// <summary>
        /// Each instance gets its own SimpleHttpTransferer, built from the connectivity service and
        /// the handler factory. The other dependencies and CustomReportUri.ServiceName go to the
        /// WebRepo base unchanged.
        /// </summary>
        public CustomReportRepo(
            IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser
            )
            : base(
                  authenticationRepo,
                  onlineConnectivityService,
                  new SimpleHttpTransferer(
                      onlineConnectivityService,
                      httpClientHandlerFactory
                      ),
                  transferAuthorisedConfig,
                  serverLocationService,
                  serialiser,
                  CustomReportUri.ServiceName
                  )
        {
        }

        /// <summary>
        /// Hands the print DTO, the requisition performance export address, the target path and the
        /// name to the base Download, and returns its boolean result; an empty fileName is passed
        /// on unchanged.
        /// </summary>
        public async Task<bool> ExportRequisitionPerformancePdf(
            GenericReportPrintDto dto,
            string filePath,
            string fileName = ""
            )
        {
            // build url
            string url = CustomReportUri.ExportRequisitionPerformancePdf;

            // get document
            return await Download(
                filePath,
                fileName,
                url,
                dto
                );
        }

        /// <summary>
        /// Same flow as ExportRequisitionPerformancePdf, differing only in the address and in
        /// taking a ShipmentAccuracyPrintDto.
        /// </summary>
        public async Task<bool> ExportShipmentAccuracyPdf(
            ShipmentAccuracyPrintDto dto,
            string filePath,
            string fileName = ""
            )
        {
            // build url
            string url = CustomReportUri.ExportShipmentAccuracyPdf;

            // get document
            return await Download(
                filePath,
                fileName,
                url,
                dto
                );
        }

        /// <summary>
        /// Shares GenericReportPrintDto with the requisition export; only the target address
        /// differs.
        /// </summary>
        public async Task<bool> ExportGenericPdf(
            GenericReportPrintDto dto,
            string filePath,
            string fileName = ""
            )
        {
            // build url
            string url = CustomReportUri.ExportGenericPdf;

            // get document
            return await Download(
                filePath,
                fileName,
                url,
                dto
                );
        }

        /// <summary>
        /// Takes a CustomPdfExportDto; otherwise identical to the other exports.
        /// </summary>
        public async Task<bool> ExportCustomPdf(
            CustomPdfExportDto dto,
            string filePath,
            string fileName = ""
            )
        {
            // build url
            string url = CustomReportUri.ExportCustomPdf;

            // get document
            return await Download(
                filePath,
                fileName,
                url,
                dto
                );
        }

        #region IWebRepoErrorHandler Implementation

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // The body is read as text first so it can go into the exception message as url --
            // payload -- body.
            string byteResponse = await GetResponseString(responseMessage);
            throw new CustomRepoException($"{url} -- {payload} -- {byteResponse}");
        }

        public override Task Handle(
            IEnumerable<CustomResponseMessage> serverMessages,
            HttpStatusCode statusCode,
            string url,
            string payload
            )
        {
            // The method is not async, so the exception leaves this call directly instead of being
            // stored in a returned Task; the server messages and status code travel on the
            // exception.
            throw new CustomRepoException(serverMessages, statusCode, url, payload);
        }

        #endregion
    }
}
