/*
 * A user-defined id paired with a string value.
 */
namespace Navigator.SharedKernel.SharedDtos
{
    public class EpOptionsDto
    {
        public string UserDefinedId { get; set; }

        public string Value { get; set; }
    }
}
