/*
 * Service type row on EntityDtoBase with type text and a SystemType flag.
 */
using System;

namespace Torrimex.Client.Model.Dto.ServiceMasters
{
    public class ServiceTypeSummaryDto : EntityDtoBase
    {
        public string Type { get; set; }

        public bool SystemType { get; set; }
    }
}
