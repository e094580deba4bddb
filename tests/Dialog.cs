using System;
using System.IO;

namespace Tests
{
    // The stand-in's file dialogs read the chosen path from standard input: a test answers them.
    static class Dialog
    {
        // Runs the action that opens a dialog, with `path` as the user's answer ("" cancels).
        internal static void Answer(string path, Action open)
        {
            TextReader input = Console.In;
            Console.SetIn(new StringReader(path + Environment.NewLine));
            try { open(); }
            finally { Console.SetIn(input); }
        }
    }
}
