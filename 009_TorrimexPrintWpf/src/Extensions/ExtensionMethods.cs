/*
 * Holds two helpers. ExtendedItemSummaryDto copies an item summary and adds an IsSelected flag for
 * selection in the UI. DistinctBy is a lazy LINQ-style filter that keeps only the first element
 * for each key.
 */
using Torrimex.Client.Model.Dto.Items;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Torrimex.Print.Wpf.Extensions
{
    public class ExtendedItemSummaryDto : ItemSummaryDto
    {
        /// <summary>
        /// Each listed property is copied from the given summary, and IsSelected starts as false. A
        /// null dto throws at the first read.
        /// </summary>
        public ExtendedItemSummaryDto(ItemSummaryDto dto)
        {
            Id = dto.Id;
            Name = dto.Name;
            SkuId = dto.SkuId;
            SkuName = dto.SkuName;
            PlaceId = dto.PlaceId;
            PlaceName = dto.PlaceName;
            TagNumber = dto.TagNumber;
            TagType = dto.TagType;
            TagId = dto.TagId;
            PersonId = dto.PersonId;
            PersonName = dto.PersonName;
            Thumbnail = dto.Thumbnail;
            State = dto.State;
            DateCreated = dto.DateCreated;
            CreatedByUserId = dto.CreatedByUserId;
            CreatedByUserFullName = dto.CreatedByUserFullName;
            DateLastModified = dto.DateLastModified;
            LastModifiedByUserId = dto.LastModifiedByUserId;
            LastModifiedByUserFullName = dto.LastModifiedByUserFullName;
            IsSelected = false;
        }

        public bool IsSelected { get; set; }

    }

    public static class MoreLinq
    {
        /// <summary>
        /// Elements are yielded while the source is enumerated, and a fresh key set is built on
        /// each enumeration. HashSet.Add returns false for a key it already holds, so later
        /// duplicates are skipped. For keys 1, 2, 1, the first two elements come out and the third
        /// is dropped.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>
        (this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> knownKeys = new HashSet<TKey>();

            foreach (TSource element in source)
                if (knownKeys.Add(keySelector(element)))
                    yield return element;
        }
    }
}
