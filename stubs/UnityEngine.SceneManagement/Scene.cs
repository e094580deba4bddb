// Stand-in for the engine's Scene (UnityEngine.SceneManagement): there is one scene; a scene
// object's gameObject.scene is valid, an asset's is not.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        int handle;
        internal static Scene Main => new Scene { handle = 1 };

        public bool IsValid() => handle != 0;

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object other) => other is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }
}
