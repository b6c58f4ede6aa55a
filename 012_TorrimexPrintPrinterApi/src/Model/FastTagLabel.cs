/*
 * Pairs a text label with an identifier generated at construction.
 */
using System;

namespace Torrimex.Print.PrinterApi.Model
{
    public class FastTagLabel
    {
        public Guid Id { get; set; }
        public string Label { get; set; }

        public FastTagLabel()
        {
            // Each instance gets a new id; the public setter can still replace it.
            Id = Guid.NewGuid();
        }
    }
}
