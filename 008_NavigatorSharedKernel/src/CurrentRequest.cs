/*
 * Holds the current HTTP request message and builds a new TorrimexUrlHelper over it on each call.
 */
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Net.Http;

namespace Navigator.SharedKernel
{
    public class CurrentRequest
    {
        public HttpRequestMessage Message { get; set; }

        public TorrimexUrlHelper GetTorrimexUrlHelper()
        {
            return new TorrimexUrlHelper(this.Message);
        }
        
    }
}
