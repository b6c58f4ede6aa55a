/*
 * Declares the identity and credential store used by authorised HTTP calls: organisation, user and
 * agent ids, a token pair, and string-keyed permission maps. Users and agents each get separate
 * setters for tokens, permissions and identity. Authentication status changes are announced
 * through an event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.EventArgs;
using Torrimex.Client.Model.Dto.Authentication;
using Torrimex.Client.Service;

namespace Torrimex.Client.Contract.Config
{
    public interface IAuthorisedHttpTransferConfigService
    {
        Guid? GetOrganisationId();

        Guid? GetLoggedInUserId();
        Guid? GetLoggedInAgentId();
        Task<AuthenticatedTokenPair> GetTokenGroupAsync();
        AuthenticatedTokenPair GetTokenGroup();
        Task SetUserTokenGroupAsync(TokenGroup tokenGroup);
        Task SetAgentTokenGroupAsync(TokenGroup tokenGroup);
        void SetUserPermissions(Dictionary<string, int> permissions);
        void SetAuthenticatedUser(Guid? userId);
        void SetAgentPermissions(Dictionary<string, int> permissions);
        void SetAuthenticatedAgent(Guid? agentId);
        event EventHandler<AuthenticationStatusChangeEventArgs> OnAuthenticationStatusChange;
    }
}
