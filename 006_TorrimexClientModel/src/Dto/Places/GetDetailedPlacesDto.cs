/*
 * Holds the place ids to fetch details for, starting as an empty list.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Places
{
  public class GetDetailedPlacesDto
  {
    public List<Guid> PlaceIds { get; set; } = new List<Guid>();
  }
}
