using System;

namespace Torrimex.Client.Contract.Repo.Base
{
    /// <summary>
    /// Shared state for web-backed repos. User and agent logins are tracked apart, since the
    /// service has one flag for each. The organisation, user and agent ids are nullable, so callers
    /// must handle a missing value.
    /// </summary>
    public interface IBaseWebRepo
    {
        /// <summary>
        /// Ready flag.
        /// </summary>
        bool IsAuthenticated { get; }

        /// <summary>
        /// Flags whether user is authenticated
        /// </summary>
        bool IsUserAuthenticated { get; }

        /// <summary>
        /// Flags whether agent is authenticated
        /// </summary>
        bool IsAgentAuthenticated { get; }

        /// <summary>
        /// Flags whether the device has access to the mobile API.
        /// </summary>
        bool IsOnline { get; }

        /// <summary>
        /// True if device has been forced offline.
        /// </summary>
        bool IsForcedOffline { get; }

        /// <summary>
        /// The current OrgnisationId.
        /// </summary>
        Guid? OrganisationId { get; }

        /// <summary>
        /// The current UserId.
        /// </summary>
        Guid? LoggedInUserId { get; }

        /// <summary>
        /// The logged in AgentId.
        /// </summary>
        Guid? LoggedInAgentId { get; }
    }
}
