/*
 * Flags that can combine; for example, 3 means QtyOver plus SkuLineConstraint.
 */
using System;

namespace Torrimex.Client.Model.Enums
{
    [Flags]
    public enum OrderSkuLineError
    {
        None = 0,
        QtyOver = 1,
        SkuLineConstraint = 2,
        QtyUnder = 4
    }
}
