using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class SqLiteExtensions
    {
        /// <summary>
        /// Creates the table of T and of each entity type it holds in a property kept out of its
        /// own table ([Ignore] or a relationship attribute): a class, or the element class of a
        /// collection, that has a [PrimaryKey]. Types already in createdTypes are skipped and each
        /// created type is added to it.
        /// </summary>
        public static void CreateTablesRecursive<T>(this SQLiteConnection connection, HashSet<Type> createdTypes)
        {
            CreateTablesRecursive(connection, typeof(T), createdTypes);
        }

        private static void CreateTablesRecursive(SQLiteConnection connection, Type type, HashSet<Type> createdTypes)
        {
            if (!createdTypes.Add(type))
            {
                return;
            }

            connection.CreateTable(type);
            foreach (var property in type.GetProperties().Where(p => p.IsDefined(typeof(IgnoreAttribute), true)))
            {
                var related = property.PropertyType;
                if (related != typeof(string) && typeof(IEnumerable).IsAssignableFrom(related))
                {
                    related = related.IsArray ? related.GetElementType() : related.GetGenericArguments().FirstOrDefault();
                }

                if (related != null && related.IsClass && related.GetProperties().Any(p => p.IsDefined(typeof(PrimaryKeyAttribute), true)))
                {
                    CreateTablesRecursive(connection, related, createdTypes);
                }
            }
        }
    }
}
