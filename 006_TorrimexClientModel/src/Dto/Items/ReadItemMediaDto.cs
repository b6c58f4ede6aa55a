
/*
 * Extends ReadMediaDto with a single IsSkuMedia flag.
 */
namespace Torrimex.Client.Model.Dto.Items
{
    public class ReadItemMediaDto : ReadMediaDto
    {
        public bool IsSkuMedia { get; set; }
    }
}
