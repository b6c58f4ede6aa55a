/*
 * Write model that sets one extended property, by id, to a string value.
 */
using System;

namespace Navigator.SharedKernel.SharedDtos
{
    public class WriteEntityExtendedPropertyDto
    {
        public Guid ExtendedPropertyId { get; set; }

        public string Value { get; set; }
    }
}
