/*
 * Wraps one tag number so that tag lists can be sent as objects.
 */
namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class ServiceRecordTagDto
    {
        public string TagNumber { get; set; }
    }
}
