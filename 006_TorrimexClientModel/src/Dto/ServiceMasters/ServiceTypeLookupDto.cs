/*
 * Lookup entry for a service type: its id, type text and SystemType flag.
 */
using System;

namespace Torrimex.Client.Model.Dto.ServiceMasters
{
    public class ServiceTypeLookupDto
    {
        public Guid Id { get; set; }

        public string Type { get; set; }

        public bool SystemType { get; set; }
    }
}
