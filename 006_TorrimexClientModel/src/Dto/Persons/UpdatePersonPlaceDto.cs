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
        /// These four have private setters, so only code inside this class can assign them.
        /// </summary>
        public string Notes { get; private set; }
        public string ReferenceId { get; private set; }
        public double? Latitude { get; private set; }
        public double? Longitude { get; private set; }
    }
}
