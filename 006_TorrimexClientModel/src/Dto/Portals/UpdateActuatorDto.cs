/*
 * Reuses every field of AddActuatorDto and adds an optional Id for the actuator being updated.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class UpdateActuatorDto : AddActuatorDto
    {
        public Guid? Id { get; set; }
    }
}
