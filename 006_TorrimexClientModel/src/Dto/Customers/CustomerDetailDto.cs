/*
 * Customer detail model, adding nothing to the customer summary.
 */
using System.ComponentModel.DataAnnotations;

namespace Torrimex.Client.Model.Dto.Customers
{
    public class CustomerDetailDto : CustomerSummaryDto
    {
    }
}
