/*
 * Wraps each element of a sequence in an IntegrationPayload with a fresh random PayloadId,
 * producing a list that IntegrationDto.AddPayloadCollection accepts.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public static class IntegrationDtoExtensions
    {
        public static IList<IntegrationPayload<T>> ToIntegrationPayload<T>(this IEnumerable<T> source)
        {
            var output = new List<IntegrationPayload<T>>();

            // ToList materializes the source once before the loop; an empty source yields an empty
            // list.
            foreach (var item in source.ToList())
                output.Add(new IntegrationPayload<T>
                {
                    PayloadId = Guid.NewGuid(),
                    Payload = item
                });


            return output;
        }
    }
}
