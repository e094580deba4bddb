using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EyeSim.Import
{
    /// <summary>
    /// Reads a keyword-per-line text file: each line is a keyword followed by its values,
    /// separated by whitespace. Blank lines and lines starting with '#' are skipped. A double-quoted
    /// value may hold spaces and keeps its quotes. Lines are grouped by the keywords the
    /// FileFormatConfig lists; the others are kept in file order as unlisted lines.
    /// </summary>
    public class FileParser
    {
        public readonly string path;

        private readonly FileFormatConfig config;
        private readonly Dictionary<string, List<Arguments>> listed = new Dictionary<string, List<Arguments>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Arguments> unlisted = new List<Arguments>();

        /// <summary>
        /// Lines whose keyword the config does not list, in file order.
        /// </summary>
        public IReadOnlyList<Arguments> UnlistedArguments => unlisted;

        public FileParser(string path, FileFormatConfig config)
        {
            this.path = path;
            this.config = config;
        }

        /// <exception cref="FileNotFoundException">There is no file at the path.</exception>
        public void ParseFile()
        {
            // Checked up front so a missing folder also reports a missing file.
            if (!File.Exists(path)) throw new FileNotFoundException("Unable to locate file " + path, path);

            listed.Clear();
            unlisted.Clear();
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line[0] == '#') continue;

                Arguments arguments = new Arguments(Tokenise(line), i + 1);
                if (!config.IsListed(arguments.Keyword))
                {
                    unlisted.Add(arguments);
                    continue;
                }

                if (!listed.TryGetValue(arguments.Keyword, out List<Arguments> entries))
                {
                    entries = new List<Arguments>();
                    listed.Add(arguments.Keyword, entries);
                }
                // A repeated single keyword: the later line replaces the earlier one.
                else if (!config.IsRepeatable(arguments.Keyword))
                {
                    entries.Clear();
                }
                entries.Add(arguments);
            }
        }

        /// <summary>
        /// The line of the keyword; for a repeatable keyword, its last line.
        /// </summary>
        /// <exception cref="KeyNotFoundException">The file has no such line.</exception>
        public Arguments GetArguments(string keyword)
        {
            List<Arguments> entries = GetArgumentsList(keyword);
            return entries[entries.Count - 1];
        }

        public bool TryGetArguments(string keyword, out Arguments arguments)
        {
            arguments = listed.TryGetValue(keyword, out List<Arguments> entries) ? entries[entries.Count - 1] : null;
            return arguments != null;
        }

        /// <summary>
        /// Every line of the keyword, in file order.
        /// </summary>
        /// <exception cref="KeyNotFoundException">The file has no such line.</exception>
        public List<Arguments> GetArgumentsList(string keyword)
        {
            if (!listed.TryGetValue(keyword, out List<Arguments> entries))
                throw new KeyNotFoundException($"[{path}]: no '{keyword}' line.");
            return entries;
        }

        public bool TryGetListArguments(string keyword, out List<Arguments> arguments)
        {
            return listed.TryGetValue(keyword, out arguments);
        }

        public bool HasKeyword(string keyword)
        {
            return listed.ContainsKey(keyword);
        }

        // Splits on whitespace outside double quotes; e.g. name "Big Arm" 2 gives
        // [name] ["Big Arm"] [2].
        private static string[] Tokenise(string line)
        {
            List<string> tokens = new List<string>();
            StringBuilder token = new StringBuilder();
            bool quoted = false;
            foreach (char c in line)
            {
                if (c == '"') quoted = !quoted;
                if (!quoted && char.IsWhiteSpace(c))
                {
                    if (token.Length > 0) tokens.Add(token.ToString());
                    token.Clear();
                    continue;
                }
                token.Append(c);
            }
            if (token.Length > 0) tokens.Add(token.ToString());
            return tokens.ToArray();
        }
    }
}
