/*
 * Base DTO with creation, last-modification and version audit fields. Initialise fills any
 * writable DTO property by copying the value of the same-named property from an entity, using
 * reflection.
 */
using System;
using System.Reflection;

namespace Navigator.SharedKernel
{
    public class DtoBase
    {
        public DateTimeOffset DateCreated { get; set; }

        public Guid? CreatedByUserId { get; set; }

        public string CreatedByUserFullName { get; set; }


        public DateTimeOffset DateLastModified { get; set; }

        public Guid? LastModifiedByUserId { get; set; }

        public string LastModifiedByUserFullName { get; set; }

        public long EntityVersionNo { get; set; }
        


        /// <summary>
        /// Will set the properties for this object given the properties of the entity passed in.
        /// Where the property names match
        /// </summary>
        public void Initialise<T>(T entity)
        {
            if (entity == null) return;
            var entityProperties = entity.GetType().GetProperties();
            foreach (PropertyInfo prop in entityProperties)
            {
                // Only entity properties with a setter are read, so a read-only entity property is
                // skipped even when the DTO has a writable one of that name.
                if (!prop.CanWrite)
                {
                    continue;
                }

                try
                {
                    var value = prop.GetValue(entity);
                    // The lookup is by exact name on the runtime DTO type. No match gives null and
                    // the property is skipped. A type mismatch in SetValue throws, the catch
                    // swallows it, and copying goes on with the next property.
                    PropertyInfo myPropOnDto = GetType().GetProperty(prop.Name);

                    myPropOnDto?.SetValue(this, value);
                }
                catch (Exception)
                {
                    //no worries opportunistic only
                }

            }
        }
    }
}
