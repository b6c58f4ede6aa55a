using System.Net.Http;

namespace Torrimex.Client.Contract.Http
{
    /// <summary>
    /// A transferer that sends the Windows credentials of the current user, for single sign-on.
    /// </summary>
    public class SimpleHttpTransfererWithCredentials : SimpleHttpTransferer
    {
        /// <summary>
        /// Creates a transferer whose handler uses the default credentials.
        /// </summary>
        public SimpleHttpTransfererWithCredentials()
            : base(null, new HttpClientHandler { UseDefaultCredentials = true }, null)
        {
        }
    }
}
