using EyeSim.Logging;
using EyeSim.Utils;
using System.Collections.Generic;
using System.IO;

namespace EyeSim.Import
{
    /// <summary>
    /// Contains methods for resolving a path to an absolute path.
    /// </summary>
    public static class PathResolver
    {
        /// <summary>
        /// Get all possible absolute paths for the given path.
        /// </summary>
        private static List<string> GetAllResolvePaths(string path)
        {
            // Candidates are tried in list order and the first existing file wins, so the path as
            // given takes priority over the working-directory and home-directory forms.
            var resolvePaths = new List<string>()
            {
                path,
                Path.GetFullPath(path),
                Path.Combine(Settings.HomeDirectory, path)
            };

            return resolvePaths;
        }
        /// <summary>
        /// Get all possible absolute paths for the given filename based on the given root path.
        /// </summary>
        private static List<string> GetAllResolvePaths(string filename, string rootPath)
        {
            var resolvePaths = GetAllResolvePaths(filename);
            // A file path may be passed as the root; its containing directory is then used as the
            // base, so a sibling file resolves next to it.
            rootPath = Directory.Exists(rootPath) ? rootPath : Path.GetDirectoryName(rootPath);
            // This root-relative candidate is appended last, so it is tried only after the three
            // general candidates have all failed.
            resolvePaths.AddRange(new string[] { Path.GetFullPath(Path.Combine(rootPath, filename)) });

            return resolvePaths;
        }

        /// <summary>
        /// Resolve the path to an absolute path.
        /// </summary>
        public static string Resolve(string path)
        {
            var resolvePaths = GetAllResolvePaths(path);

            foreach (var resolvePath in resolvePaths)
            {
                if (File.Exists(resolvePath))
                {
                    return resolvePath;
                }
            }

            // Logs every candidate path that was tried, one per line, before returning null.
            Logger.Warn($"Unable to resolve path. Attempted: \n{Print.Quibble(resolvePaths, System.Environment.NewLine)}");

            return null;
        }
        /// <summary>
        /// Resolve the relative path of a file to an absolute path based on the rootPath.
        /// </summary>
        public static string Resolve(string filename, string rootPath)
        {
            var resolvePaths = GetAllResolvePaths(filename, rootPath);

            foreach (var resolvePath in resolvePaths)
            {
                if (File.Exists(resolvePath))
                {
                    return resolvePath;
                }
            }

            Logger.Warn($"Unable to resolve path. Attempted: \n{Print.Quibble(resolvePaths, System.Environment.NewLine)}");

            return null;
        }

        /// <summary>
        /// Try to resolve the path.
        /// </summary>
        public static bool TryResolve(string path, out string resolvedPath)
        {
            // Succeeds only when Resolve found an existing file; resolvedPath is null otherwise.
            resolvedPath = Resolve(path);
            return resolvedPath != null;
        }
        /// <summary>
        /// Try to resolve the filename based on the given rootPath.
        /// </summary>
        public static bool TryResolve(string filename, string rootPath, out string resolvedPath)
        {
            resolvedPath = Resolve(filename, rootPath);
            return resolvedPath != null;
        }
    }
}
