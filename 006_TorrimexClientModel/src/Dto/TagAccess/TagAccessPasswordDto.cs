/*
 * Stored tag password pair with an entity base and a flag marking the active pair.
 */
namespace Torrimex.Client.Model.Dto.TagAccess
{
    public class TagAccessPasswordDto : EntityDtoBase
    {
        public string AccessPassword { get; set; }

        public string KillPassword { get; set; }

        public bool IsActive { get; set; }
    }
}
