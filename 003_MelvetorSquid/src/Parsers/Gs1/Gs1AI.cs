/*
 * An immutable Gs1 AI definition. The copy constructor reuses a definition while recording the
 * code actually scanned, and ToString shows that code, or else the AI, followed by the
 * description.
 */
namespace Melvetor.Squid.Parsers.Gs1
{
    public class Gs1AI
    {
        public string AI { get; private set; }

        public string Description { get; private set; }

        public int LengthOfAI { get; private set; }

        public Gs1DataType DataDescription { get; private set; }

        public int LengthOfData { get; private set; }

        public bool FNC1 { get; private set; }

        public string ScannedAICode { get; private set; }

        /// <summary>
        /// Leaves ScannedAICode null, so ToString falls back to AI.
        /// </summary>
        public Gs1AI(string AI, string Description, int LengthOfAI, Gs1DataType DataDescription, int LengthOfData, bool FNC1)
        {
            this.AI = AI;
            this.Description = Description;
            this.LengthOfAI = LengthOfAI;
            this.DataDescription = DataDescription;
            this.LengthOfData = LengthOfData;
            this.FNC1 = FNC1;
        }

        public Gs1AI(Gs1AI originalAi, string scannedAiCode = null)
        {
            AI = originalAi.AI;
            Description = originalAi.Description;
            LengthOfAI = originalAi.LengthOfAI;
            DataDescription = originalAi.DataDescription;
            LengthOfData = originalAi.LengthOfData;
            FNC1 = originalAi.FNC1;
            // A null or empty scannedAiCode falls back to the original's AI, so a copy has a
            // non-empty ScannedAICode whenever AI is non-empty.
            ScannedAICode = !string.IsNullOrEmpty(scannedAiCode) ? scannedAiCode : originalAi.AI;
        }

        public override string ToString()
        {
            // Example: AI "X" with Description "Y" prints "X [Y]", and a copy scanned as "Z"
            // prints "Z [Y]".
            return $"{(!string.IsNullOrEmpty(ScannedAICode) ? ScannedAICode : AI)} [{Description}]";
        }
    }
}
