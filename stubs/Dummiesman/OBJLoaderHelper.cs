// Stand-in for the OBJ import package's OBJLoaderHelper, with the settable DefaultMaterial that src/ uses.
// It is in the global namespace: src/ObjectManager.cs names it without a using for Dummiesman.
using UnityEngine;

public static class OBJLoaderHelper
{
    // The material every loaded part gets; when null, each Load makes a new one with the "Standard" shader.
    public static Material DefaultMaterial { get; set; }
}
