/*
 * Declares the Entity Framework Core surface that the client database context exposes. It has an
 * ItemDetails set of item detail DTOs and the four SaveChanges overloads, whose int results follow
 * DbContext's count of written state entries.
 */
using System.Threading;
using System.Threading.Tasks;
using Torrimex.Client.Model.Dto.Items;
using Microsoft.EntityFrameworkCore;

namespace Torrimex.Client.Contract.Context
{
    public interface ITorrimexClientContext
    {
        DbSet<ItemDetailDto> ItemDetails { get; set; }
        int SaveChanges();
        int SaveChanges(bool acceptAllChangesOnSuccess);
        Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default);
        Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
    }
}
