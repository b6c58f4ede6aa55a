/*
 * Extension helpers that stamp audit fields on an EntityDtoBase and set its tracking state: Added
 * for a new record, and Modified after a copy or an edit.
 */
using System;
using Torrimex.Client.Model.Enums;
using System.Reflection;

namespace Torrimex.Client.Model.Dto
{
    public static class EntityDtoBaseExtension
    {
        /// <summary>
        /// Overwrites b's base-declared properties, Id included, with dto's values and returns b.
        /// EntityVersionNo keeps b's value unless updateVersion is true, and dto must not be null
        /// because each getter reads from it.
        /// </summary>
        public static EntityDtoBase UpdateEntityDtoBase( this EntityDtoBase b , EntityDtoBase dto, bool updateVersion = false )
        {
            var properties = typeof( EntityDtoBase ).GetTypeInfo().DeclaredProperties;
            foreach ( var property in properties )
            {
                if ( !updateVersion && property.Name.Equals( nameof( EntityDtoBase.EntityVersionNo ) ) )
                    continue;
                if ( property.CanWrite && property.CanRead )
                {
                    var value = property.GetValue( dto );
                    property.SetValue( b , value );
                }
            }
            b.DbState = TrackingState.Modified;
            return b;
        }

        public static void UpdateAuditProperties( this EntityDtoBase dto ) {
            // Raises the version by one, so a record at version 3 becomes 4.
            dto.EntityVersionNo++;
            dto.DateLastModified = DateTimeOffset.UtcNow;
            dto.DbState = TrackingState.Modified;
        }

        public static void SetCreateAuditProperties( this EntityDtoBase dto )
        {
            // Replaces any earlier Id. The two dates come from separate clock reads and may differ
            // by a few ticks.
            dto.Id = Guid.NewGuid();
            dto.DateCreated = DateTimeOffset.UtcNow;
            dto.DateLastModified = DateTimeOffset.UtcNow;
            dto.EntityVersionNo = 1;
            dto.DbState = TrackingState.Added;
        }
    }
}
