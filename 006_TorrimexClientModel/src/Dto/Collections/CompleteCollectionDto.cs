/*
 * Carries a collection Id and an optional end date; the only constructor requires the Id,
 * defaulting the date to null.
 */
using Torrimex.Client.Model.Dto.Places;
using System;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class CompleteCollectionDto
    {
        public Guid Id { get; set; }
        public DateTime? EndDate { get; set; }

        public CompleteCollectionDto(Guid id, DateTime? endDate = null)
        {
            Id = id;
            EndDate = endDate;
        }
    }
}
