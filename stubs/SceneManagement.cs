// Stand-in for Unity's scene management: scenes are not written, so loading one unloads the current objects
// (their scripts get OnDestroy) and makes its name the active scene's.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            foreach (var gameObject in GameObject.scene)
            {
                gameObject.unloaded = true;
                gameObject.SendMessage("OnDestroy", null);
            }
            GameObject.scene.Clear();
            active.name = sceneName;
        }
    }
}
