/*
 * Holds one scanned barcode, an optional message and a dictionary of values keyed by AII, under an
 * id that every constructor chain assigns.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Print.PrinterApi.Model
{
    public class FastTagScan
    {
        public Guid Id { get; set; }

        public string Barcode { get; set; }

        public string Message { get; set; }

        public Dictionary<AII, string> AIs { get; set; }
            = new Dictionary<AII, string>();

        /// <summary>
        /// Every public constructor chains here, so each instance gets a new Guid.
        /// </summary>
        private FastTagScan()
        {
            this.Id = Guid.NewGuid();
        }

        public FastTagScan(string barcode) : this()
        {
            this.Barcode = barcode;
        }

        /// <summary>
        /// Replaces the default empty dictionary with the caller's dictionary as given, including a
        /// null one.
        /// </summary>
        public FastTagScan(string barcode, Dictionary<AII, string> aIs) : this(barcode)
        {
            this.AIs = aIs;
        }
    }

}
