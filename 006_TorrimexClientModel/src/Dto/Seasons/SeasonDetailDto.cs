/*
 * Season detail layered on the summary, with a copy constructor that runs the summary copy first
 * and then copies the readable and writable properties declared on SeasonDetailDto itself.
 */
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Seasons
{
    public class SeasonDetailDto : SeasonSummaryDto
    {
        public SeasonDetailDto() { }

        public SeasonDetailDto(SeasonDetailDto dto) : base(dto)
        {
            if (dto == null) return;

            var properties = typeof(SeasonDetailDto).GetTypeInfo().DeclaredProperties;

            foreach (var p in properties)
            {
                if (p.CanWrite && p.CanRead)
                {
                    p.SetValue(this, p.GetValue(dto));
                }
            }
        }
    }
}
