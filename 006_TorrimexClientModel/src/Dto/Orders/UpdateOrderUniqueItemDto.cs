/*
 * Declares nothing of its own and carries exactly the fields of AddOrderUniqueItemDto.
 */
namespace Torrimex.Client.Model.Dto.Orders
{
    public class UpdateOrderUniqueItemDto : AddOrderUniqueItemDto
    {

    }
}
