// Stand-in for UnityEngine.SceneManagement's SceneManager and Scene: the one scene the start builds (Unity engine, UnityEngine.CoreModule).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => "Main";
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }
}
