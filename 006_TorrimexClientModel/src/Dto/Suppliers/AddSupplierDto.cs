/*
 * Request body for creating a supplier with its contact details and address; DefaultLeadTimeDays
 * is nullable, so a supplier can be added without a lead time.
 */
namespace Torrimex.Client.Model.Dto.Suppliers
{
    public class AddSupplierDto
    {
        public string Name { get; set; }
        public string ExternalRef { get; set; }
        public string ContactName { get; set; }
        public string ContactNumber { get; set; }
        public string ContactEmail { get; set; }
        public string StreetAddress { get; set; }
        public int? DefaultLeadTimeDays { get; set; }

    }
}
