/*
 * Request body giving the code and name of a merchandise department to add.
 */
namespace Torrimex.Client.Model.Dto.MerchandiseDepartments
{
    public class AddMerchandiseDepartmentDto
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
