using System.Reflection;

namespace Torrimex.Client.Model.Dto.Reasons
{
    public class ReasonDetailDto: ReasonSummaryDto
    {
        /// <summary>
        /// The record an offline sync keeps for this entity type; the sync finds it by name.
        /// </summary>
        public static Model.Sync.RepoSyncRecord ConfigureRepoSyncRecord(string entityName) =>
            new Model.Sync.RepoSyncRecord { Id = System.Guid.NewGuid(), EntityName = entityName };

        /// <inheritdoc />
        public ReasonDetailDto()
        {
           
        }

        /// <inheritdoc />
        public ReasonDetailDto(ReasonDetailDto dto):base(dto)
        {
            if (dto == null) return;
            // DeclaredProperties leaves out inherited members, so this copies only properties
            // added on this class. base(dto) has already copied the summary values.
            var currentType = typeof(ReasonDetailDto);
            var currentProperties = currentType.GetTypeInfo().DeclaredProperties;

            foreach (var prop in currentProperties)
            {
                if (prop.CanWrite && prop.CanRead)
                {
                    var val = prop.GetValue(dto); //copy the property value over
                    prop.SetValue(this, val);
                }
            }
        }

      
    }
}
