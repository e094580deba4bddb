using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in is one process-wide scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class TestSetup
    {
        // PlayerPrefs and other saved state go to a folder of the test run's own.
        [ModuleInitializer]
        internal static void UseOwnDataFolder() =>
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH",
                Path.Combine(Path.GetTempPath(), "sim-tests-" + Guid.NewGuid().ToString("N")));

        internal static string DataFile(string name) => Path.Combine(AppContext.BaseDirectory, "Data", name);

        // Runs the action as on a machine whose locale writes decimals with a comma.
        internal static void WithDecimalComma(Action action)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { action(); }
            finally { CultureInfo.CurrentCulture = culture; }
        }
    }
}
