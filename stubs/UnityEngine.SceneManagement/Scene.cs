// Stand-in for the engine's Scene and SceneManager (UnityEngine.SceneManagement): there is one scene; a scene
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
        public string name => handle != 0 ? "Main" : null;
        public string path => handle != 0 ? "Assets/Scenes/Main.unity" : null;
        public bool isLoaded => handle != 0;
        public int buildIndex => handle != 0 ? 0 : -1;
        public int rootCount => handle != 0 ? GetRootGameObjects().Length : 0;

        public GameObject[] GetRootGameObjects()
            => handle == 0 ? new GameObject[0] : SceneObjects.All.Where(g => g.transform.parent == null).ToArray();
        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object other) => other is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => 1;
        public static Scene GetActiveScene() => Scene.Main;
        public static Scene GetSceneAt(int index) => index == 0 ? Scene.Main : default;
        public static bool SetActiveScene(Scene scene) => scene.IsValid();
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { }
    }
}
