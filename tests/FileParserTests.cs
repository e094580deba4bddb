/*
 * Checks how the sim file parser groups lines by keyword: keywords the config knows are looked up
 * singly or as lists, other lines are kept in file order, and missing keys or files raise
 * exceptions. Parse writes the text to a temporary file because the parser reads from a path.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EyeSim.Import;
using Xunit;

namespace Tests
{
    public class FileParserTests
    {
        static FileParser Parse(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            var parser = new FileParser(path, FileFormatConfig.SimConfig);
            parser.ParseFile();
            return parser;
        }

        [Fact]
        public void GroupsKeywordLinesAndKeepsTheRestInFileOrder()
        {
            FileParser parser = Parse("# a simulation\n\nworld first.maz\nrobot a.robi\nS4 100 200 90\nWORLD second.maz\n" +
                                      "  robot \"my bot.robi\"\nLabBot a\n");

            Arguments world = parser.GetArguments("world");
            // Keywords match regardless of case, while Values keeps the keyword as written in
            // element 0.
            Assert.Equal(new[] { "WORLD", "second.maz" }, world.Values);   // a single keyword: the later line wins
            Assert.Equal(6, world.LineNumber);
            // Quotes are kept in the value and the leading spaces are dropped.
            Assert.Equal(new[] { "a.robi", "\"my bot.robi\"" }, parser.GetArgumentsList("robot").Select(a => a.Values[1]));
            // Length counts the keyword too: S4 with three numbers gives 4, LabBot with one gives
            // 2.
            Assert.Equal(new[] { ("S4", 5, 4), ("LabBot", 8, 2) },
                parser.UnlistedArguments.Select(a => (a.Keyword, a.LineNumber, a.Length)));
        }

        [Fact]
        public void MissingKeywordOrFileIsReported()
        {
            FileParser parser = Parse("robot a.robi\n");

            Assert.False(parser.TryGetArguments("world", out _));
            Assert.False(parser.HasKeyword("object"));
            Assert.Throws<KeyNotFoundException>(() => parser.GetArguments("world"));
            Assert.Throws<KeyNotFoundException>(() => parser.GetArgumentsList("settings"));
            Assert.Throws<FileNotFoundException>(() =>
                new FileParser(Path.Combine(Path.GetTempPath(), "nowhere", "none.sim"), FileFormatConfig.SimConfig).ParseFile());
        }
    }
}
