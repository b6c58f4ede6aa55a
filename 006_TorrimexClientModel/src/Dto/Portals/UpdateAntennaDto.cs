/*
 * Reuses every field of AddAntennaDto and adds an optional Id for the antenna being updated.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class UpdateAntennaDto : AddAntennaDto
    {
        public Guid? Id { get; set; }
    }
}
