// Stand-in for StandaloneFileBrowser's ExtensionFilter (SFB): a named list of file extensions for a dialog.
namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }
}
