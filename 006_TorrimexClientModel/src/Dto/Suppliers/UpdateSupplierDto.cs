/*
 * Update request for a supplier; the constructor copies the identifier, name, external reference,
 * contact fields, address and default lead time one by one from a detail DTO.
 */
using System;

namespace Torrimex.Client.Model.Dto.Suppliers
{
    public class UpdateSupplierDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ExternalRef { get; set; }
        public string ContactName { get; set; }
        public string ContactNumber { get; set; }
        public string ContactEmail { get; set; }
        public string StreetAddress { get; set; }
        public int? DefaultLeadTimeDays { get; set; }

        public UpdateSupplierDto() { }

        /// <summary>
        /// The source must not be null, since each field is read from it directly; a null
        /// DefaultLeadTimeDays is carried over as null.
        /// </summary>
        public UpdateSupplierDto(SupplierDetailDto dto)
        {
            Id = dto.Id;
            Name = dto.Name;
            ExternalRef = dto.ExternalRef;
            ContactName = dto.ContactName;
            ContactNumber = dto.ContactNumber;
            ContactEmail = dto.ContactEmail;
            StreetAddress = dto.StreetAddress;
            DefaultLeadTimeDays = dto.DefaultLeadTimeDays;
        }
    }
}
