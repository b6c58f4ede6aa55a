// Stand-in for SQLiteNetExtensions, which is not served: only what the project calls, over
// sqlite-net.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    /// <summary>
    /// The *WithChildren reads and writes: [TextBlob] properties are written to and read from their
    /// text property around the plain sqlite-net call; [OneToMany] lists are the rows of their
    /// element type whose [ForeignKey] holds the owner's primary key.
    /// </summary>
    public static class SQLiteExtensions
    {
        /// <summary>
        /// Fills the element's [TextBlob] properties from their stored text.
        /// </summary>
        public static void GetChildren<T>(this SQLiteConnection conn, T element, bool recursive = false)
        {
            foreach (var (blob, text) in TextBlobs(element.GetType()))
            {
                var json = (string)text.GetValue(element);
                blob.SetValue(element, json == null ? null : JsonConvert.DeserializeObject(json, blob.PropertyType));
            }

            foreach (var (list, childMap, foreignKey) in OneToManys(conn, element.GetType()))
            {
                var rows = conn.Query(childMap, $"select * from \"{childMap.TableName}\" where \"{foreignKey.Name}\" = ?", conn.GetMapping(element.GetType()).PK.GetValue(element));
                var children = (System.Collections.IList)Activator.CreateInstance(list.PropertyType);
                foreach (var row in rows)
                {
                    if (recursive)
                    {
                        conn.GetChildren(row, true);
                    }

                    children.Add(row);
                }

                list.SetValue(element, children);
            }
        }

        /// <summary>
        /// The row with the primary key, with its children; throws when there is none.
        /// </summary>
        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var element = conn.Get<T>(pk);
            conn.GetChildren(element, recursive);
            return element;
        }

        /// <summary>
        /// The rows matching the filter (all rows when null), each with its children.
        /// </summary>
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var query = conn.Table<T>();
            var elements = (filter == null ? query : query.Where(filter)).ToList();
            foreach (var element in elements)
            {
                conn.GetChildren(element, recursive);
            }

            return elements;
        }

        /// <summary>
        /// Stores the children's text, then inserts the element.
        /// </summary>
        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            WriteTextBlobs(element);
            conn.Insert(element);
            WriteChildren(conn, element, recursive);
        }

        /// <summary>
        /// Stores the children's text, then inserts or replaces the element.
        /// </summary>
        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            WriteTextBlobs(element);
            conn.InsertOrReplace(element);
            WriteChildren(conn, element, recursive);
        }

        /// <summary>
        /// Stores the children's text, then updates the element.
        /// </summary>
        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            WriteTextBlobs(element);
            conn.Update(element);
            WriteChildren(conn, element, false);
        }

        /// <summary>
        /// Deletes the element; a [TextBlob] child lives in the element's own row, so it goes with
        /// it, and with recursive its [OneToMany] rows are deleted first.
        /// </summary>
        public static void Delete(this SQLiteConnection conn, object element, bool recursive)
        {
            if (recursive)
            {
                conn.GetChildren(element, true);
                foreach (var (list, childMap, foreignKey) in OneToManys(conn, element.GetType()))
                {
                    foreach (var child in (System.Collections.IEnumerable)list.GetValue(element))
                    {
                        conn.Delete(child, true);
                    }
                }
            }

            conn.Delete(element);
        }

        /// <summary>
        /// Points each [OneToMany] element at its owner and inserts it when its auto-increment key
        /// is unset, replaces it otherwise; with recursive their own children are written too.
        /// Rows no longer in the list get the foreign key's default.
        /// </summary>
        private static void WriteChildren(SQLiteConnection conn, object element, bool recursive)
        {
            var ownerKey = conn.GetMapping(element.GetType()).PK.GetValue(element);
            foreach (var (list, childMap, foreignKey) in OneToManys(conn, element.GetType()))
            {
                var children = ((System.Collections.IEnumerable)list.GetValue(element) ?? new object[0]).Cast<object>().ToList();

                // Rows that point at the owner but are no longer in its list are let go.
                var keys = children.Select(c => childMap.PK.GetValue(c)).ToList();
                foreach (var row in conn.Query(childMap, $"select * from \"{childMap.TableName}\" where \"{foreignKey.Name}\" = ?", ownerKey)
                    .Where(r => !keys.Contains(childMap.PK.GetValue(r))))
                {
                    foreignKey.SetValue(row, foreignKey.ColumnType.IsValueType ? Activator.CreateInstance(foreignKey.ColumnType) : null);
                    conn.Update(row);
                }

                foreach (var child in children)
                {
                    foreignKey.SetValue(child, ownerKey);
                    WriteTextBlobs(child);
                    if (childMap.PK.IsAutoInc && Convert.ToInt64(childMap.PK.GetValue(child)) <= 0)
                    {
                        conn.Insert(child);
                    }
                    else
                    {
                        conn.InsertOrReplace(child);
                    }

                    if (recursive)
                    {
                        WriteChildren(conn, child, true);
                    }
                }
            }
        }

        private static IEnumerable<(PropertyInfo List, TableMapping ChildMap, TableMapping.Column ForeignKey)> OneToManys(SQLiteConnection conn, Type type)
        {
            foreach (var property in type.GetProperties().Where(p => p.IsDefined(typeof(OneToManyAttribute), true)))
            {
                var childMap = conn.GetMapping(property.PropertyType.GetGenericArguments()[0]);
                var foreignKey = childMap.Columns.First(c => childMap.MappedType.GetProperty(c.PropertyName)
                    .GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType.IsAssignableFrom(type) == true);
                yield return (property, childMap, foreignKey);
            }
        }

        private static void WriteTextBlobs(object element)
        {
            foreach (var (blob, text) in TextBlobs(element.GetType()))
            {
                var value = blob.GetValue(element);
                text.SetValue(element, value == null ? null : JsonConvert.SerializeObject(value));
            }
        }

        private static IEnumerable<(PropertyInfo Blob, PropertyInfo Text)> TextBlobs(Type type)
        {
            foreach (var property in type.GetProperties())
            {
                var attribute = property.GetCustomAttribute<TextBlobAttribute>(true);
                if (attribute != null)
                {
                    yield return (property, type.GetProperty(attribute.TextProperty));
                }
            }
        }
    }
}
