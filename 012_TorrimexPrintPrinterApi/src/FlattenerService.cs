/*
 * Turns a type's public instance properties into a flat list of dotted names by reflection,
 * recursing into nested class types and into the type arguments of generic ones, up to a fixed
 * depth. Flatten starts the walk with empty names, and FlattenObject adds entries to one shared
 * list. A value-type or string property becomes an entry, and any other property is recursed into.
 * Each entry holds a display name with the whole dotted chain and a path built only from the
 * immediate parent property and the leaf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Torrimex.Print.PrinterApi
{
    public class ObjectFlatProperty
    {
        public string DisplayName { get; set; }
        public string PropertyPath { get; set; }

        public ObjectFlatProperty(string displayName, string propertyPath)
        {
            DisplayName = displayName;
            PropertyPath = propertyPath;
        }

        public override string ToString()
        {
            return DisplayName;
        }

        public override bool Equals(object obj)
        {
            ObjectFlatProperty prop = obj as ObjectFlatProperty;
            // Equality and hashing use PropertyPath only, so two entries with different display
            // names but the same path count as equal.
            return prop != null && prop.PropertyPath == this.PropertyPath;
        }

        public override int GetHashCode()
        {
            return PropertyPath == null ? 0 : PropertyPath.GetHashCode();
        }
    }

    public static class ObjectFlattener
    {
        /// <summary>
        /// With the default maxDepth of 3, properties are read at depths 0, 1 and 2, and a class
        /// nested deeper adds nothing; the depth limit also ends recursion on self-referencing
        /// types.
        /// </summary>
        public static IList<ObjectFlatProperty> Flatten(this TypeInfo objectTypeInfo, int maxDepth = 3)
        {
            IList<ObjectFlatProperty> propertyList = new List<ObjectFlatProperty>();
            FlattenObject("", "", objectTypeInfo, propertyList, maxDepth);
            return propertyList;
        }

        static void FlattenObject(string displayName, string parentName, TypeInfo typeInfo, IList<ObjectFlatProperty> propList, int maxDepth, int depth = 0)
        {
            if(depth < maxDepth)
            {
                var allProps = typeInfo.GetProperties(BindingFlags.Instance | BindingFlags.Public);

                foreach (var property in allProps)
                {
                    var currentDisplayName = string.IsNullOrEmpty(displayName) ? property.Name ?? "" : displayName + "." + property.Name;

                    // If property type is primitive or ValueType or String
                    if (property.PropertyType.IsPrimitive || property.PropertyType.IsValueType || property.PropertyType == typeof(string))
                    {
                        if (string.IsNullOrEmpty(parentName))
                            propList.Add(new ObjectFlatProperty(currentDisplayName, property.Name ?? ""));
                        else
                            propList.Add(new ObjectFlatProperty(currentDisplayName, parentName + "." + property.Name));
                    }
                    else if (property.PropertyType.IsGenericType && !property.Name.Contains("List") && !property.Name.Contains("Extended"))
                    {
                        // A generic type whose property name contains neither List nor Extended is
                        // not walked itself; each of its type arguments is walked instead, under
                        // the same display name.
                        foreach (var argType in property.PropertyType.GenericTypeArguments)
                        {
                            FlattenObject(currentDisplayName, property.Name, argType.GetTypeInfo(), propList, maxDepth, depth + 1);
                        }
                    }
                    else
                    {
                        FlattenObject(currentDisplayName, property.Name, property.PropertyType.GetTypeInfo(), propList, maxDepth, depth + 1);
                    }
                }

            }
        }
    }
}
