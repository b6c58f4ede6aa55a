/*
 * Identifies a size by Id and carries its new name and external reference.
 */
using System;

namespace Torrimex.Client.Model.Dto.Sizes
{
    public class UpdateSizeDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ExternalRef { get; set; }
    }
}
