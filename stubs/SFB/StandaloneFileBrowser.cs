// Stand-in for StandaloneFileBrowser (SFB): the file dialogs ask on the console. Each prints the title, the start
// folder and the filter, then reads one path from standard input; an empty line or the end of input cancels.
using System;
using System.Linq;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect) =>
            OpenFilePanel(title, directory, Filters(extension), multiselect);

        /// <summary>
        /// The multiselect flag is ignored, so at most one path comes back, whereas the package's
        /// dialog returns every file picked when it is true; the folder panel below does the same.
        /// </summary>
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            string path = Ask("Open file", title, directory, extensions);
            return path.Length == 0 ? new string[0] : new[] { path };
        }

        public static void OpenFilePanelAsync(string title, string directory, string extension, bool multiselect, Action<string[]> cb) =>
            cb?.Invoke(OpenFilePanel(title, directory, extension, multiselect));

        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
        {
            string path = Ask("Open folder", title, directory, null);
            return path.Length == 0 ? new string[0] : new[] { path };
        }

        public static void OpenFolderPanelAsync(string title, string directory, bool multiselect, Action<string[]> cb) =>
            cb?.Invoke(OpenFolderPanel(title, directory, multiselect));

        public static string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions) =>
            Ask("Save file", title, directory, extensions, defaultName);

        private static ExtensionFilter[] Filters(string extension) =>
            string.IsNullOrEmpty(extension) ? null : new[] { new ExtensionFilter("", extension) };

        // Prints the request on two lines and reads one line; "" means cancelled.
        private static string Ask(string kind, string title, string directory, ExtensionFilter[] filters, string defaultName = null)
        {
            string line1 = $"[{kind}] {title}";
            string line2 = "  folder: " + (string.IsNullOrEmpty(directory) ? "(none)" : directory);
            if (filters != null && filters.Length > 0)
                line2 += "  filter: " + string.Join("; ", filters.Select(Describe));
            if (!string.IsNullOrEmpty(defaultName)) line2 += "  name: " + defaultName;
            Console.Out.WriteLine(line1);
            Console.Out.WriteLine(line2 + "  (enter a path; an empty line cancels)");
            Console.Out.Flush();
            string answer = Console.In.ReadLine();
            return answer == null ? "" : answer.Trim();
        }

        private static string Describe(ExtensionFilter f)
        {
            string exts = string.Join(" ", (f.Extensions ?? new string[0]).Select(e => "*." + e));
            return string.IsNullOrEmpty(f.Name) ? exts : $"{f.Name} ({exts})";
        }
    }
}
