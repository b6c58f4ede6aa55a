/*
 * Declares a marker attribute that holds no data and may be placed only on properties, so code can
 * only test whether it is present.
 */
using System;

namespace Navigator.SharedKernel.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class HideFromDocsAttribute : Attribute
    {
        public HideFromDocsAttribute()
        {
        }
    }
}
