/*
 * Access and kill password pair with an active flag, serving as the base type for added passwords.
 */
namespace Torrimex.Client.Model.Dto.TagAccess
{
    public class WriteTagAccessPasswordBaseDto
    {
        public string AccessPassword { get; set; }

        public string KillPassword { get; set; }

        public bool IsActive { get; set; }
    }
}
