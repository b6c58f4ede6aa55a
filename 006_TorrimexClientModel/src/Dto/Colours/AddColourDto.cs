/*
 * Request body for creating a colour with a name and an external reference.
 */
using System;

namespace Torrimex.Client.Model.Dto.Colours
{
    public class AddColourDto
    {
        public String Name { get; set; }
        public String ExternalRef { get; set; }
    }
}
