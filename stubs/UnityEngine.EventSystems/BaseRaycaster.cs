// Stand-in for UnityEngine.EventSystems.BaseRaycaster (Unity UI, com.unity.ugui).
namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
