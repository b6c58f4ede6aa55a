/*
 * Extension methods for IUhfReader that wrap its single-shot ReadTagMemoryAsync and
 * ProgramTagMemoryAsync calls in retry loops, and that convert antenna power between percent and
 * dBm. The product status flag is read and rewritten as one EPC-bank word. User memory is read or
 * written in place. An EPC rewrite also recomputes the length bits of the PC through
 * CalculateCorrectPcForLength. Every retry loop is a do-while, so it makes at least one attempt
 * even when retryLimit is 0 or negative, and it stops at the first success. The power helpers need
 * the reader's settings to be IUhfReaderSettings, and the setters push changes back through
 * ApplySettings.
 */
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Hardware.Model;
using Melvetor.Squid.Lite.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Melvetor.Squid.Hardware.Extensions
{
    public static class UhfReaderExtensions
    {
        public static async Task<bool> WriteProductStatusFlag(this IUhfReader reader, string targetEpc, bool statusFlag
            , string accessPassword = "00000000", int retryLimit = 3, bool verifyAfter = false, int operationTimeoutMs = 5000)
        {
            var currentFlag = await reader.ReadProductStatusFlag(targetEpc, accessPassword, retryLimit, operationTimeoutMs);
            // The flag is written only when it differs from statusFlag, so a tag already in the
            // requested state returns true with no write at all.
            switch (currentFlag)
            {
                case Ucode8PsfReadResult.SetPSF:
                case Ucode8PsfReadResult.NotSetPSF:

                    // Example: current NotSetPSF with statusFlag true gives false != true, so a
                    // write follows; current SetPSF with statusFlag true skips straight to true.
                    if ((currentFlag == Ucode8PsfReadResult.SetPSF) != statusFlag)
                    {
                        var attempts = 0;
                        UhfTagOpResult opResult;

                        do
                        {
                            // Writes "0001" or "0000" at bit address 32 of the EPC bank, the same word
                            // ReadProductStatusFlag reads. The value written follows
                            // statusFlag.
                            opResult = await reader.ProgramTagMemoryAsync(UhfRfidMemoryBank.EPC, 32, statusFlag ? "0001" : "0000",
                                targetEpc, accessPassword, operationTimeoutMs);
                            attempts++;
                        } while (opResult != UhfTagOpResult.Success && attempts < retryLimit);

                        // Only the last attempt's result counts. A Failed verify read compares as
                        // not set, so it fails a request to set the flag but passes a request to
                        // clear it.
                        if (opResult == UhfTagOpResult.Success)
                        {
                            if (verifyAfter)
                            {
                                var verifiedFlag = await reader.ReadProductStatusFlag(targetEpc, accessPassword, retryLimit, operationTimeoutMs);
                                if ((verifiedFlag == Ucode8PsfReadResult.SetPSF) != statusFlag)
                                {
                                    // If the verify fails, assume that the program command has failed.
                                    return false;
                                }
                            }

                            return true;
                        }

                        return false;
                    }

                    return true;
            }

            // Reached when the first read returned anything other than SetPSF or NotSetPSF;
            // nothing is written in that case.
            return false;
        }

        public static async Task<Ucode8PsfReadResult> ReadProductStatusFlag(this IUhfReader reader, string targetEpc, string accessPassword = "00000000"
            , int retryLimit = 3, int operationTimeoutMs = 5000)
        {
            try
            {
                string opResultHexString = null;

                var attempts = 0;
                do
                {
                    opResultHexString = await reader.ReadTagMemoryAsync(UhfRfidMemoryBank.EPC, 32, 1
                        , targetEpc, accessPassword
                        , operationTimeoutMs);
                    attempts++;


                } while (opResultHexString == null && attempts < retryLimit);

                // Only bit 0 of the second byte decides the result: a hex response of 0001 gives
                // bytes 00 01, and 01 & 1 = 1, so SetPSF; 0000 gives NotSetPSF. A response shorter
                // than two bytes throws on the index and ends as Failed in the catch.
                if (opResultHexString != null)
                {
                    byte[] rawReadResultBytes = opResultHexString.StringToByteArray();
                    return (rawReadResultBytes[1] & 1) == 1 ? Ucode8PsfReadResult.SetPSF : Ucode8PsfReadResult.NotSetPSF;
                }
                else
                {
                    return Ucode8PsfReadResult.Failed;
                }
            }
#pragma warning disable 168
            catch (Exception e) // Potential for tag being out of range due to mid and long range reading and writing, will exit if it fails too many times.
#pragma warning restore 168
            {
                // An exception on any attempt ends the loop at once with Failed; it is not retried
                // and not propagated.
                return Ucode8PsfReadResult.Failed;
            }
        }

        /// <summary>
        /// Returns the last response, which is null if every attempt returned null; exceptions from
        /// the reader are not caught here.
        /// </summary>
        public static async Task<string> ReadUserMemoryAsync(this IUhfReader reader, ushort wordPointer, ushort wordCount, string targetEpc
            , string accessPassword = null, int retryLimit = 3, int operationTimeoutMs = 5000)
        {
            var attempts = 0;
            string response;
            do
            {
                response = await reader.ReadTagMemoryAsync(UhfRfidMemoryBank.User, wordPointer, wordCount
                    , targetEpc, accessPassword
                    , operationTimeoutMs);
                attempts++;

            } while (response == null && attempts < retryLimit);

            return response;
        }

        /// <summary>
        /// Returns the result of the last attempt, so after all retries fail the caller sees the
        /// final failure code.
        /// </summary>
        public static async Task<UhfTagOpResult> ProgramUserMemoryAsync(this IUhfReader reader, ushort wordPointer, string hexString, string targetEpc
            , string accessPassword = null, int retryLimit = 3, int operationTimeoutMs = 5000)
        {
            var attempts = 0;
            UhfTagOpResult opResult;

            do
            {
                opResult = await reader.ProgramTagMemoryAsync(UhfRfidMemoryBank.User, wordPointer, hexString,
                    targetEpc, accessPassword, operationTimeoutMs);
                attempts++;
            } while (opResult != UhfTagOpResult.Success && attempts < retryLimit);
            return opResult;
        }

        /// <summary>
        /// Wraps the old EPC in a UhfTag built from the tag number alone and forwards to the UhfTag
        /// overload, whose PC handling starts from that tag's Pc.
        /// </summary>
        public static async Task<UhfTagOpResult> ProgramEpcAsync(this IUhfReader reader, string newEpc, string targetEpc
            , string accessPassword = null, bool verifyAfter = false, int retryLimit = 3, int operationTimeoutMs = 5000)
        {
            var targetTag = new UhfTag(targetEpc);

            return await reader.ProgramEpcAsync(newEpc, targetTag
                , accessPassword, verifyAfter, retryLimit, operationTimeoutMs);
        }

        public static async Task<UhfTagOpResult> ProgramEpcAsync(this IUhfReader reader, string newEpc, UhfTag targetTag
            , string accessPassword = null, bool verifyAfter = false, int retryLimit = 3, int operationTimeoutMs = 5000)
        {
            // Input rejections all report TagMemoryOverrunError before any reader call: a null or
            // empty EPC, or one with an odd number of hex characters.
            if (string.IsNullOrEmpty(newEpc))
            {
                return UhfTagOpResult.TagMemoryOverrunError;
            }
            var newTag = new UhfTag(newEpc, pc: targetTag.Pc);
            if (!newTag.IsValidEpc())
            {
                return UhfTagOpResult.TagMemoryOverrunError;
            }

            // Recomputes the PC length bits for the new EPC length while keeping the other bits of
            // the target's PC.
            newTag.CalculateCorrectPcForLength();
            if (!newTag.IsValidEpc())
            {
                return UhfTagOpResult.TagMemoryOverrunError;
            }
            var attempts = 0;
            UhfTagOpResult result;
            var selectEpc = targetTag.TagNumber.ToUpper();
            do
            {
                // Writing from word 1 of the EPC bank rewrites the PC and the EPC together. The
                // tag is selected by its old number until a write succeeds.
                result = await reader.ProgramTagMemoryAsync(UhfRfidMemoryBank.EPC, 1, newTag.Pc.ToUpper() + newTag.TagNumber.ToUpper(),
                    selectEpc, accessPassword, operationTimeoutMs);
                // After a successful write the tag answers to its new number, so if verification
                // then fails and the loop repeats, the next write selects it under the new EPC.
                if (result == UhfTagOpResult.Success)
                    selectEpc = newTag.TagNumber.ToUpper();

                if ((result == UhfTagOpResult.Success) & verifyAfter)
                {
                    // Reads back from word 2, just past the PC, one word per four hex characters:
                    // a 24-character EPC reads 6 words. The result is compared without whitespace
                    // and without regard to case.
                    var verifyResult = await reader.ReadTagMemoryAsync(UhfRfidMemoryBank.EPC, 2, (ushort)(newTag.TagNumber.Length / 4), newTag.TagNumber.ToUpper(),
                        accessPassword, operationTimeoutMs);
                    var resultString = verifyResult?.RemoveWhitespace();
                    if (string.IsNullOrEmpty(resultString) || !resultString.Equals(newTag.TagNumber, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Fail the save because the readback is bad, meaning the write failed.
                        result = UhfTagOpResult.NonspecificReaderError;
                    }
                }

                attempts++;
            } while (result != UhfTagOpResult.Success && attempts < retryLimit);
            return result;
        }

        public static double GetAntennaTxPowerDbm(this IUhfReader reader, int portNo)
        {
            if (reader == null)
                return 0D;

            // The per-antenna percent is used only when individual settings are on and a matching
            // PortNo exists; otherwise TxScanPowerPercent applies. A null reader or settings of
            // another type give 0.
            if (reader.GetSettings() is IUhfReaderSettings readerSettings)
            {
                if (readerSettings.UseIndividualAntennaPowerSettings)
                {
                    if (readerSettings.AntennaSettings?.Any(x => x.PortNo == portNo) == true)
                    {
                        var ant = readerSettings.AntennaSettings.FirstOrDefault(x => x.PortNo == portNo);
                        if (ant != null)
                            return reader.ConvertToReaderPowerDbm(ant.TxPowerPercent);
                    }
                }

                return reader.ConvertToReaderPowerDbm(readerSettings.TxScanPowerPercent);
            }
            return 0D;
        }

        public static double GetAntennaRxPowerDbm(this IUhfReader reader, int portNo)
        {
            if (reader == null)
                return 0D;

            // Same selection as the transmit version, but the stored dBm values are returned as
            // they are, with RxFilterPowerDbm as the fallback.
            if (reader.GetSettings() is IUhfReaderSettings readerSettings)
            {
                if (readerSettings.UseIndividualAntennaPowerSettings)
                {
                    if (readerSettings.AntennaSettings?.Any(x => x.PortNo == portNo) == true)
                    {
                        var ant = readerSettings.AntennaSettings.FirstOrDefault(x => x.PortNo == portNo);
                        if (ant != null)
                            return ant.RxPowerDbm;
                    }
                }

                return readerSettings.RxFilterPowerDbm;
            }
            return 0D;
        }

        public static double ConvertToReaderPowerDbm(this IUhfReader reader, double powerPercentage)
        {
            if (powerPercentage < 0D) powerPercentage = 0D;
            if (powerPercentage > 100) powerPercentage = 100D;

            // Clamps the percent to 0..100 and interpolates linearly between the reader's limits,
            // rounded to two decimals: with limits 10 and 30, 25 percent gives 10 + 20 * 25 / 100
            // = 15 dBm.
            return Math.Round(reader.MinPowerDbm + ((reader.MaxPowerDbm - reader.MinPowerDbm) * powerPercentage / 100D), 2);
        }

        public static int ConvertToReaderPowerPercent(this IUhfReader reader, double powerDbm)
        {
            if (powerDbm < reader.MinPowerDbm) powerDbm = reader.MinPowerDbm;
            if (powerDbm > reader.MaxPowerDbm) powerDbm = reader.MaxPowerDbm;

            // Inverse of ConvertToReaderPowerDbm, clamped to the reader's range: with limits 10
            // and 30, 17 dBm gives 7 * 100 / 20 = 35 percent. Math.Round rounds halves to even, so
            // 12.5 becomes 12.
            return (int)Math.Round(((powerDbm - reader.MinPowerDbm) * 100) / (reader.MaxPowerDbm - reader.MinPowerDbm), 0);
        }

        public static bool SetReaderPowerPercent(this IUhfReader reader, int powerPercentage)
        {
            if (reader == null)
                return false;

            if (reader.GetSettings() is IUhfReaderSettings readerSettings)
            {
                // Only the global scan percent changes; per-antenna percents are left as they
                // were, and the value is not clamped here.
                readerSettings.TxScanPowerPercent = powerPercentage;
                reader.ApplySettings(readerSettings);

                return true;
            }

            return false;
        }

        public static bool SetReaderPowerDbm(this IUhfReader reader, int powerDbm)
        {
            if (reader == null)
                return false;

            if (reader.GetSettings() is IUhfReaderSettings readerSettings)
            {
                // Storing a rounded percent can shift the value: with limits 0 and 31.5, 15 dBm is
                // stored as 48 percent, which converts back to 15.12 dBm.
                readerSettings.TxScanPowerPercent = reader.ConvertToReaderPowerPercent(powerDbm);
                reader.ApplySettings(readerSettings);

                return true;
            }

            return false;
        }

        public static void CalculateCorrectPcForLength(this UhfTag tag)
        {
            // The upper 5 bits of the PC hold the EPC length in words; the remaining bits of the original PC are kept.
            var byteSizeNeeded = tag.TagNumber.Length / 4;
            // Example: a 24-character EPC is 6 words, and 6 * 8 = 48 is 00110000, whose top five
            // bits 00110 encode 6. With an original PC of 3000, the low three bits of its first
            // byte 30 are kept and its second byte 00 is copied, giving 3000 again.
            var lengthBinary = ((long)byteSizeNeeded * 8).DecimalToBinary(8);
            var originalPcBinary = tag.Pc?.Substring(0, 2).HexToBin();

            // With no existing PC, the full 8-bit length pattern becomes the first byte and the
            // second byte is 00.
            var binaryString = !string.IsNullOrEmpty(originalPcBinary) ? lengthBinary.Substring(0, 5) + originalPcBinary.Substring(5, 3) : lengthBinary;

            var binaryPc = binaryString.BinToHex();
            var pcLessLength = tag.Pc?.Substring(2) ?? "00";
            var newPc = binaryPc + pcLessLength;

            tag.Pc = newPc;
        }

        /// <summary>
        /// Checks only that the hex length is even; the characters are not checked.
        /// </summary>
        public static bool IsValidEpc(this UhfTag tag) => tag.TagNumber.Length % 2 == 0;

        /// <summary>
        /// Requires a PC of exactly four hex characters, one 16-bit word; a null Pc gives false.
        /// </summary>
        public static bool IsValidControlCharacters(this UhfTag tag) => tag.Pc?.Length == 4;
    }
}
