/*
 * Declares create, read, update, delete and query operations for application setting profiles on
 * the web API. Queries come in three forms: a raw OData option string, a typed IRestQuery that
 * returns one PageResult, and a Continuation form that returns an IQueryResult. Profiles can be
 * fetched by id, by user, or by user and application type together.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.AppSettings;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo
{
    public interface IAppSettingRepo : IBaseWebRepo
    {
        Task<IEnumerable<ApplicationSettingProfileDetailDto>> GetApplicationSettingProfilesForUser(Guid userId,
            ApplicationTypeEnum applicationType);

        Task<PageResult<ApplicationSettingProfileSummaryDto>> QueryAppSettingProfiles(string oDataQueryOptions = null);
        Task<PageResult<ApplicationSettingProfileSummaryDto>> QueryAppSettingProfiles(IRestQuery<ApplicationSettingProfileSummaryDto> query);
        Task<IQueryResult<ApplicationSettingProfileSummaryDto>> QueryAppSettingProfilesContinuation(IRestQuery<ApplicationSettingProfileSummaryDto> query);

        Task<ApplicationSettingProfileDetailDto> CreateAppsettingProfile(AddApplicationSettingProfileDto addDto);

        Task<ApplicationSettingProfileDetailDto> UpdateAppsettingProfile(UpdateApplicationSettingProfileDto updateDto);
        Task<bool> DeleteAppSettingProfile(Guid id);
        Task<ApplicationSettingProfileDetailDto> GetAppSettingProfiileById(Guid id);
        Task<IEnumerable<ApplicationSettingProfileDetailDto>> GetAppSettingProfileForUser(Guid userId);
        /// <summary>
        /// id defaults to null, so a template can be requested with only an application type.
        /// </summary>
        Task<AppSettingDto> GetAppSettingTemplate(ApplicationTypeEnum appType, Guid? id= null);
    }
}
