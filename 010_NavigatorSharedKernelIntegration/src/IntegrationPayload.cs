/*
 * Wraps one payload item with an id. The parameterless constructor leaves PayloadId at its
 * default, while the item constructor assigns a new random Guid.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class IntegrationPayload<T>
    {
        public Guid PayloadId { get; set; }
        public T? Payload { get; set; }


        public IntegrationPayload()
        {
        }


        public IntegrationPayload(T item)
        {
            PayloadId = Guid.NewGuid();
            Payload = item;
        }
    }
}
