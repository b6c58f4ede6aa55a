/*
 * Base for value objects that compare and hash by the values of every instance field, public and
 * non-public, declared on the runtime type and on each base type, found by reflection. Equality
 * also requires identical runtime types. Equals(object), == and != all route to Equals(T), with
 * null handled first. GetHashCode folds the same fields, so equal objects hash alike.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Navigator.SharedKernel
{
    // Base class for value objects found in DDD-based applications.
    public abstract class ValueObject<T> : IEquatable<T> where T : ValueObject<T>
    {
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // An argument that is not a T becomes null through the as cast and so compares
            // unequal.
            var other = obj as T;
            return Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Fields of base types are included here, and Equals reads the same GetFields,
            // so the two cover the same fields.
            IEnumerable<FieldInfo> fields = GetFields();

            const int startValue = 17;
            const int multiplier = 59;

            // Worked example: two non-null fields hashing to 3 and 5 give (17*59+3)*59+5 =
            // 1006*59+5 = 59359. Null fields are skipped. Overflow wraps in the default unchecked
            // context.
            var hashCode = startValue;

            foreach (FieldInfo field in fields)
            {
                object value = field.GetValue(this);

                if (value != null)
                {
                    hashCode = hashCode * multiplier + value.GetHashCode();
                }
            }

            return hashCode;
        }

        public virtual bool Equals(T other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            var t = GetType();
            var otherType = other.GetType();

            // A subclass instance never equals a base-class instance, even when the shared fields
            // match.
            if (t != otherType)
            {
                return false;
            }

            foreach (FieldInfo field in GetFields())
            {
                object value1 = field.GetValue(other);
                object value2 = field.GetValue(this);

                // Two nulls match. A null on only one side does not.
                if (value1 == null)
                {
                    if (value2 != null)
                    {
                        return false;
                    }
                }
                else if (!value1.Equals(value2))
                {
                    return false;
                }
            }

            return true;
        }

        private IEnumerable<FieldInfo> GetFields()
        {
            Type t = GetType();

            var fields = new List<FieldInfo>();

            // Walks the base types up to, but not including, object, so inherited private fields
            // are compared too.
            while (t != typeof(object))
            {
                fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public));

                t = t.BaseType;
            }

            return fields;
        }

        public static bool operator ==(ValueObject<T> x, ValueObject<T> y)
        {
            if (ReferenceEquals(x, null))
            {
                // Two nulls are equal. A null left operand with a non-null right operand is not.
                return ReferenceEquals(y, null);
            }
            // y is typed ValueObject<T>, not T, so this calls Equals(object), which casts to T
            // before comparing fields.
            return x.Equals(y);
        }

        public static bool operator !=(ValueObject<T> x, ValueObject<T> y)
        {
            return !(x == y);
        }
    }
}
