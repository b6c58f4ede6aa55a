/*
 * Username and password for the SOAP auth type, plus extra named parameters; the dictionary starts
 * empty rather than null.
 */
using System.Collections.Generic;

namespace Melvetor.Squid.Net.Client.Http.Config
{
    public class SoapAuthConfig : HttpRequestAuthConfigBase {
        public string Username { get; set; }
        public string Password { get; set; }
        public Dictionary<string, string> CustomParameters { get; set; } = new Dictionary<string, string>();
    }
}
