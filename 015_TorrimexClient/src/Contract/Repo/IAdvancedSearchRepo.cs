/*
 * Declares a web repository that runs an AdvancedSearchDto against ten entity kinds: items, SKUs,
 * item state history, places, persons, collections, tasks, item movements, orders and order lines.
 * Each search returns a PageResult of that kind's detail DTO. All ten take the same DTO type. The
 * repository extends IBaseWebRepo.
 */
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.AdvancedSearch;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Dto.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    public interface IAdvancedSearchRepo : IBaseWebRepo
    {
        Task<PageResult<ItemDetailDto>> SearchItems(AdvancedSearchDto dto);
        Task<PageResult<SkuDetailDto>> SearchSkus(AdvancedSearchDto dto);
        Task<PageResult<ItemStateHistoryDetailDto>> SearchItemStateHistory(AdvancedSearchDto dto);
        Task<PageResult<PlaceDetailDto>> SearchPlaces(AdvancedSearchDto dto);
        Task<PageResult<PersonDetailDto>> SearchPersons(AdvancedSearchDto dto);
        Task<PageResult<CollectionDetailDto>> SearchCollections(AdvancedSearchDto dto);
        Task<PageResult<TaskDetailDto>> SearchTasks(AdvancedSearchDto dto);
        Task<PageResult<ItemPlaceMovementHistoryDetailDto>> SearchItemMovements(AdvancedSearchDto dto);
        Task<PageResult<OrderDetailDto>> SearchOrders(AdvancedSearchDto dto);
        Task<PageResult<OrderLineReportDetailDto>> SearchOrderLines(AdvancedSearchDto dto);
    }
}
