// Stand-in for the Unity engine, not the engine: scene switching. The scenes themselves are engine
// content and are not here; loading one clears the current scene and names the new one active.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene active;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            foreach (GameObject old in GameObject.scene.ToArray())
            {
                Object.Destroy(old);
            }
            active = new Scene { name = sceneName };
        }
    }
}
