/*
 * Base for server-backed DTOs that carry a Guid key with creation, modification and version audit
 * fields, and that compare equal by Id alone. The copying constructor here and the extension
 * methods beside it move these base fields between instances, so derived DTOs share one audit
 * shape.
 */
using System;
using System.Reflection;
using Torrimex.Client.Model.Internal;
using Newtonsoft.Json;
using Torrimex.Client.Model.Model;

namespace Torrimex.Client.Model.Dto
{
    public abstract class EntityDtoBase : ReferenceEntityTrackingBase {
        protected EntityDtoBase() {
            
        }

        /// <summary>
        /// Copies each readable and writable property declared directly on EntityDtoBase, audit
        /// fields and LastSyncOn included, from the source. Properties of derived types are not
        /// copied, and a null source leaves every default in place.
        /// </summary>
        protected EntityDtoBase( EntityDtoBase entityDtoBase )
        {
            if ( entityDtoBase == null )
                return;
            var properties = typeof(EntityDtoBase).GetTypeInfo().DeclaredProperties;
            foreach ( var property in properties )
            {
                if ( property.CanWrite && property.CanRead )
                {
                    var value = property.GetValue( entityDtoBase );
                    property.SetValue( this , value );
                }
            }
        }

        // override to fix as Guid
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Required]
        public override Guid Id { get; set; }
        

        public Guid? CreatedByUserId { get; set; }

        [WebTableProperty("SkuSummaryList")]
        public string CreatedByUserFullName { get; set; }

        [WebTableProperty("OrderSummaryList")]
        public DateTimeOffset DateCreated { get; set; }

        public Guid? LastModifiedByUserId { get; set; }

        [WebTableProperty("SkuSummaryList")]
        public string LastModifiedByUserFullName { get; set; }

        [WebTableProperty("SkuSummaryList")]
        public DateTimeOffset DateLastModified { get; set; }

        public long EntityVersionNo { get; set; }

        /// <summary>
        /// When an offline sync last wrote this record locally; never sent to the server.
        /// </summary>
        [JsonIgnore]
        public DateTimeOffset LastSyncOn { get; set; }

        /// <summary>
        /// Equality rests only on Id. Two DTOs of different derived types with the same Id are
        /// equal, and so are two DTOs whose Id is still Guid.Empty.
        /// </summary>
        public override bool Equals( object obj ) {
            var dto = obj as EntityDtoBase;
            return dto != null && dto.Id == Id;
        }

        /// <summary>
        /// Hashes the same Id that Equals compares, which keeps hashed collections consistent with
        /// equality.
        /// </summary>
        public override int GetHashCode() {
            return Id.GetHashCode();
        }
    }
}
