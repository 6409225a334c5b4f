// Stand-in for UnityEngine.Camera (Unity engine, UnityEngine.CoreModule).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsByType<Camera>(FindObjectsSortMode.None))
                {
                    if (camera.enabled && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float orthographicSize { get; set; } = 5f;
    }
}
