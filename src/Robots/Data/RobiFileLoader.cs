/*
 * Loads a robot file into a RobiFileDTO, choosing the path by extension. ".json" in any letter
 * case is deserialized with the shared RobiJson settings, and any other extension takes the text
 * path.
 */
using EyeSim.Robi;
using Newtonsoft.Json;
using System;
using System.IO;

namespace EyeSim.Robots.Data
{
    public static class RobiFileLoader
    {
        public static RobiFileDTO LoadRobiFromFile(string absolutePath)
        {
            string extension = Path.GetExtension(absolutePath).ToLower();
            // The file is read before the extension is checked, so a missing file throws whatever
            // its extension.
            string content = File.ReadAllText(absolutePath);

            if (extension == ".json")
            {
                return LoadRobiJSON(content);
            }

            return LoadRobiTXT(content);
        }

        private static RobiFileDTO LoadRobiJSON(string jsonContent)
        {
            RobiFileDTO robiFile = JsonConvert.DeserializeObject<RobiFileDTO>(jsonContent, RobiJson.Settings);

            // DeserializeObject returns null for content such as empty text, which is turned into
            // an exception here.
            if (robiFile == null)
                throw new InvalidOperationException("Failed to deserialize ROBI JSON into RobiFile DTO.");

            return robiFile;
        }

        private static RobiFileDTO LoadRobiTXT(string txtContent)
        {
            throw new NotImplementedException("ROBI TXT loading is not implemented yet.");
        }
    }
}
