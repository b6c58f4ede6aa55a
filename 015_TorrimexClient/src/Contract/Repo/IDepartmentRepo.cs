/*
 * Declares department operations on the web API, with reads offered at four levels of detail:
 * plain, with people, with items, and full. Lookups by id return one department at the chosen
 * level. The GetMy family returns lists at the same levels, plus summaries through
 * GetMyDepartments and persons through GetMyPeopleInMyDepartments. Writes cover create, update,
 * and replacing a department's people.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Departments;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo
{
    public interface IDepartmentRepo : IBaseWebRepo
    {
        Task<PageResult<DepartmentSummaryDto>> QueryDepartments(string oDataQueryOptions = null);
        Task<PageResult<DepartmentSummaryDto>> QueryDepartments(IRestQuery<DepartmentSummaryDto> query);
        Task<IQueryResult<DepartmentSummaryDto>> QueryDepartmentsContinuation(IRestQuery<DepartmentSummaryDto> query);
        Task<DepartmentDetailDto> GetDepartmentById(Guid id);
        Task<DepartmentPeopleDetailDto> GetDepartmentWithPeopleById(Guid id);
        Task<DepartmentItemsDetailDto> GetDepartmentWithItemsById(Guid id);
        Task<DepartmentFullDetailDto> GetDepartmentFullById(Guid id);

        Task<IList<DepartmentSummaryDto>> GetMyDepartments();
        Task<IList<DepartmentDetailDto>> GetMyDetailDepartments();
        Task<IList<DepartmentPeopleDetailDto>> GetMyDetailDepartmentsWithPeople();
        Task<IList<DepartmentItemsDetailDto>> GetMyDetailDepartmentsWithItems();
        Task<IList<DepartmentFullDetailDto>> GetMyDetailDepartmentsFull();

        Task<IList<PersonSummaryDto>> GetMyPeopleInMyDepartments();

        Task<DepartmentDetailDto> CreateDepartment(AddDepartmentDto addDto);

        Task<DepartmentDetailDto> UpdateDepartment(UpdateDepartmentDto dto);
        Task<DepartmentDetailDto> UpdateDepartmentPeople(UpdateDepartmentPeopleDto dto);
        /// <summary>
        /// Takes a whole list of UpdateDepartmentBowersDto at once and returns a single bool, so no
        /// outcome is reported for each entry.
        /// </summary>
        Task<bool> UpdateDepartmentStructure(IList<UpdateDepartmentBowersDto> dto);
        Task<bool> DeleteDepartment(Guid id);
    }
}
