/*
 * Pairs a user-defined identifier with its string value as one option entry.
 */
namespace Torrimex.Client.Model.Dto.SharedDtos
{
    public class EpOptionsDto
    {
        public string UserDefinedId { get; set; }
        public string Value { get; set; }
    }
}
