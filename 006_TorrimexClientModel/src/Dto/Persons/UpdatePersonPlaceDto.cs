using System;

namespace Torrimex.Client.Model.Dto.Persons
{
    public class UpdatePersonPlaceDto
    {
        public Guid PersonId { get; set; }
        public Guid? NewPlaceId { get; set; }
        public Guid? TagId { get; set; }
        public DateTime MovedOn { get; set; }
        /// <summary>
        /// These four have public setters, so callers and serializers can assign them.
        /// </summary>
        public string Notes { get; set; }
        public string ReferenceId { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }
}
