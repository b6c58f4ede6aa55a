/*
 * Request body for updating a colour, identified by Id, with a new name and external reference.
 */
using System;

namespace Torrimex.Client.Model.Dto.Colours
{
    public class UpdateColourDto
    {
        public Guid Id { get; set; }
        public String Name { get; set; }
        public String ExternalRef { get; set; }
    }
}
