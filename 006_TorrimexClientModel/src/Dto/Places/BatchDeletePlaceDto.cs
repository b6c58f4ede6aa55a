/*
 * Lists the ids of places to delete in one request; the constructor starts the list empty rather
 * than null.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Places
{
    public class BatchDeletePlaceDto
    {
        public List<Guid> PlaceIds { get; set; }

        public BatchDeletePlaceDto()
        {
            PlaceIds = new List<Guid>();
        }
    }
}
