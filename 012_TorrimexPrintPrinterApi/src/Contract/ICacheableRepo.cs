/*
 * Describes cached detail lookups by key; one overload also takes a summary getter and a
 * Guid-based detail getter, and detail DTOs must derive from summary DTOs.
 */
using Torrimex.Client.Model.Dto;
using System;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface ICacheableRepo<TKey, TSummaryDto, TDetailDto>
        where TSummaryDto : EntityDtoBase
        where TDetailDto : TSummaryDto
    {
        Task<TDetailDto> CachedGetAsync(TKey tProp);

        Task<TDetailDto> CachedGetAsync(TKey tProp, Func<Task<TSummaryDto>> summaryGetter, Func<Guid, Task<TDetailDto>> detailGetter);
    }
}
