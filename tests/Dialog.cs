using System;
using System.IO;

namespace Tests
{
    // The stand-in's file dialogs read the chosen path from standard input: a test answers them.
    static class Dialog
    {
        // Runs the action that opens a dialog, with `path` as the user's answer ("" cancels); returns what was asked.
        internal static string Answer(string path, Action open)
        {
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            var asked = new StringWriter();
            Console.SetIn(new StringReader(path + Environment.NewLine));
            Console.SetOut(asked);
            try { open(); }
            finally { Console.SetIn(input); Console.SetOut(output); }
            return asked.ToString();
        }
    }
}
