using System;

namespace Gs1EpcEncoder.Barcode
{
    /// <summary>
    /// GS1 helper functions pertaining to all barcodes
    /// </summary>
    public static class Gs1Barcode
    {
        /// <summary>
        /// Calculate the check digit for a barcode. The barcode should not
        /// include the checkdigit, just pass in all the barcode characters
        /// to the left.
        /// 
        /// See the Check Character Calculation chapter of GS1 GenSpecs for how
        /// this is calculated.
        /// </summary>
        public static int CalculateCheckDigit(string barcodeWithoutCheckDigit)
        {
            int multiplier = 3; //First product of every sequence will have weight of 3
            int sum = 0;

            for (int i = barcodeWithoutCheckDigit.Length; i > 0; i--) //Counting down is more natural than up
            {
                // Convert.ToInt32 throws for a non-digit character. An empty input gives sum 0 and
                // check digit 0.
                sum += Convert.ToInt32(barcodeWithoutCheckDigit.Substring(i - 1, 1))*multiplier; //Numbers use weights; 3,1,3,1...
                multiplier = 4 - multiplier; //Flips between 1 and 3 each iteration
            }
            // Subtracting from 1000 keeps the remainder non-negative for sums up to 1000, e.g. sum
            // 92 gives 908 and check digit 8.
            return ((1000 - sum)%10);
        }
    }
}
