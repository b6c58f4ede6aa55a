/*
 * Fetches an SSO response model from the server through the shared WebRepo base, which is given a
 * new SimpleHttpTransfererWithCredentials for each repo instance. The two Handle overrides turn a
 * reported failure into an SsoRepoException. SsoLogin catches every exception itself and returns
 * null in its place.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Authentication;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Repo;
using Melvetor.Squid.Contract.Services;
using static Torrimex.Client.Model.RelativeUri.SsoUri;

namespace Torrimex.Client.Authentication
{
    public class SsoRepo : WebRepo 
    {
        public SsoRepo(
            Contract.Service.ITorrimexOnlineConnectivityService onlineConnectivityService, IServerLocationService configService, ISerialiserService serialiser) : base(onlineConnectivityService, new SimpleHttpTransfererWithCredentials(),
            configService, serialiser, ServiceName)
        { }
        
        
        /// <summary>
        /// Callers must check for null: any exception raised while requesting the Login address is
        /// swallowed and produces null, not an error.
        /// </summary>
        public async Task<SSOResponseModel> SsoLogin()
        {
            try
            {
                var url = Login;
                var response = await Get<SSOResponseModel>(url);
                return response;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            throw new SsoRepoException(serverMessages, statusCode, url, payload);
        }

        public override async Task Handle(HttpResponseMessage response, string url, string payload)
        {
            var responseString = await GetResponseString(response);
            // The message joins the url, payload and response body with " -- ". For url "a" and
            // payload "b" it reads "a -- b  -- " followed by the body.
            throw new SsoRepoException($"{url} -- {payload}  -- {responseString}");
        }
    }
}
