/*
 * Request body for creating a service type, holding only its type text.
 */
using System;

namespace Torrimex.Client.Model.Dto.ServiceMasters
{
    public class AddServiceTypeDto
    {
        public string Type { get; set; }
    }
}
