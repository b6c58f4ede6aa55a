using System;

namespace Torrimex.Client.Model.Dto.Reasons
{
    /// <summary>
    /// Request to change a reason's code, scope or description.
    /// </summary>
    public class UpdateReasonDto : AddReasonDto
    {
        public Guid Id { get; set; }
    }
}
