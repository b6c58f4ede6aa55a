/*
 * Looks up an integration extended property in a list by id or by name and returns the first
 * match, or null when nothing matches; a missing id or an empty name returns null without scanning
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Navigator.SharedKernel.Integration.Dto.IntegrationDtos;

namespace Torrimex.Client.Model.Utilities
{
    public static class IntegrationExtendedPropertyExtensions
    {
        /// <summary>
        /// A plain Guid argument binds to the non-nullable overload below; this overload is chosen
        /// for Guid? values.
        /// </summary>
        public static IntegrationExtendedProperty GetExtProp(this IList<IntegrationExtendedProperty> extProps, Guid? extPropId)
        {
            if (extPropId.HasValue)
            {
                return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
            }

            return null;
        }

        public static IntegrationExtendedProperty GetExtProp(this IList<IntegrationExtendedProperty> extProps, Guid extPropId)
        {
            return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
        }

        public static IntegrationExtendedProperty GetExtProp(this IList<IntegrationExtendedProperty> extProps, string extPropName)
        {
            if (!string.IsNullOrEmpty(extPropName))
            {
                // String == is ordinal and case-sensitive, so names that differ only in case do
                // not match; when names repeat, the first in list order wins.
                return extProps.FirstOrDefault(x => x.ExtendedPropertyName == extPropName);
            }

            return null;
        }
    }
}
