/*
 * Abstract base whose constructor parses the file immediately, so subclasses start with a parser
 * that is ready to use.
 */
namespace EyeSim.Import
{
    public abstract class Importer
    {
        protected FileParser parser;

        // Open and parse a file
        protected Importer(string path, FileFormatConfig config)
        {
            parser = new FileParser(path, config);
            parser.ParseFile();
        }
    }
}
