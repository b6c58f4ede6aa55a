/*
 * Reuses every field of AddSensorDto and adds an optional Id for the sensor being updated.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class UpdateSensorDto : AddSensorDto
    {
        public Guid? Id { get; set; }
    }
}
