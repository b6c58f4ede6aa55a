using Torrimex.Print.PrinterApi.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    /// <summary>
    /// Creates tag distributors for the supported print workflows.
    /// </summary>
    public interface ITagDistributorFactory
    {
        /// <summary>
        /// Gets the default batch size for tag reservations.
        /// </summary>
        int BatchSize { get; }

        /// <summary>
        /// Reserves a list of tag numbers for a SKU print job.
        /// </summary>
        /// <param name="skuId">The SKU identifier.</param>
        /// <param name="requestCount">The number of tag numbers to request.</param>
        /// <returns>The reserved tag numbers.</returns>
        Task<IList<string>> GetTagNumberList(Guid skuId, int requestCount);

        /// <summary>
        /// Creates a distributor that yields one already-known tag number once.
        /// </summary>
        /// <param name="tagNumber">The tag number to yield.</param>
        /// <returns>A mapped tag distributor.</returns>
        ITagDistributor CreateMappedTagDistributor(string tagNumber);

        /// <summary>
        /// Creates a distributor that reserves tag numbers on demand during printing.
        /// </summary>
        /// <param name="printModel">The print model being routed.</param>
        /// <param name="skuId">The SKU associated with the print job.</param>
        /// <param name="jobSize">The requested print job size.</param>
        /// <returns>An on-demand tag distributor.</returns>
        ITagDistributor CreateOnDemandTagDistributor(PrintModel printModel, Guid skuId, int jobSize);

        /// <summary>
        /// Creates a distributor that yields tag numbers from an existing list.
        /// </summary>
        /// <param name="tagNumbers">The tag numbers to expose.</param>
        /// <returns>A buffered tag distributor.</returns>
        ITagDistributor CreateBufferedTagDistributor(IList<string> tagNumbers);
    }
}
