/*
 * Holds the fields of a new customer as plain settable strings with no defaults or checks, so any
 * left unset stay null.
 */
namespace Torrimex.Client.Model.Dto.Customers
{
    /// <summary>
    /// Request to create a customer.
    /// </summary>
    public class AddCustomerDto
    {
        public string Code { get; set; }
        public string Company { get; set; }
        public string ContactName { get; set; }
        public string ContactNumber { get; set; }
        public string ContactEmail { get; set; }
        public string StreetAddress { get; set; }
        public string Notes { get; set; }
    }
}
