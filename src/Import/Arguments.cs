namespace EyeSim.Import
{
    /// <summary>
    /// One parsed line of a file: its keyword and values, and where it came from.
    /// </summary>
    public class Arguments
    {
        /// <summary>
        /// Every token of the line; [0] is the keyword.
        /// </summary>
        public string[] Values { get; }

        /// <summary>
        /// 1-based line number in the file.
        /// </summary>
        public int LineNumber { get; }

        public string Keyword => Values[0];

        // The number of tokens, keyword included.
        public int Length => Values.Length;

        public Arguments(string[] values, int lineNumber)
        {
            Values = values;
            LineNumber = lineNumber;
        }
    }
}
