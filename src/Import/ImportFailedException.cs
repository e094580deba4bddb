/*
 * Defines one base exception for import failures plus object, sim and world subclasses, each with
 * the three usual exception constructors. A handler that catches the base type therefore also
 * catches every subclass, while a handler for a subclass sees only that file kind.
 */
using System;

namespace EyeSim.Import
{
    /// <summary>
    /// Catching this type also catches all three subclasses below, for example the
    /// WorldImportFailedException that the maze importer throws.
    /// </summary>
    public class ImportFailedException : Exception
    {
        public ImportFailedException() { }
        public ImportFailedException(string message) : base(message) { }
        public ImportFailedException(string message, Exception inner) : base(message, inner) { }
    }

    public class ObjectImportFailedException : ImportFailedException
    {
        public ObjectImportFailedException() { }
        public ObjectImportFailedException(string message) : base(message) { }
        public ObjectImportFailedException(string message, Exception inner) : base(message, inner) { }
    }

    public class SimImportFailedException : ImportFailedException
    {
        public SimImportFailedException() { }
        public SimImportFailedException(string message) : base(message) { }
        public SimImportFailedException(string message, Exception inner) : base(message, inner) { }
    }

    public class WorldImportFailedException : ImportFailedException
    {
        public WorldImportFailedException() { }
        public WorldImportFailedException(string message) : base(message) { }
        public WorldImportFailedException(string message, Exception inner) : base(message, inner) { }
    }
}
