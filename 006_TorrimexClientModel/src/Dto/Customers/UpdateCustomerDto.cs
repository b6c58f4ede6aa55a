/*
 * Request body for updating a customer, built from a summary by copying its id and its contact,
 * address and notes fields. A null summary throws NullReferenceException.
 */
using System;

namespace Torrimex.Client.Model.Dto.Customers
{
    public class UpdateCustomerDto : AddCustomerDto
    {
        public Guid Id { get; set; }

        public UpdateCustomerDto(CustomerSummaryDto dto)
        {
            Id = dto.Id;
            Code = dto.Code;
            Company = dto.Company;
            ContactName = dto.ContactName;
            ContactNumber = dto.ContactNumber;
            ContactEmail = dto.ContactEmail;
            StreetAddress = dto.StreetAddress;
            Notes = dto.Notes;
        }
    }
}
