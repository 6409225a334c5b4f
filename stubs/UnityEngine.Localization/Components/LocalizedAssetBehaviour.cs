// Stand-in for UnityEngine.Localization.Components.LocalizedAssetBehaviour, a component fed a localized asset (Unity Localization).
namespace UnityEngine.Localization.Components
{
    public abstract class LocalizedAssetBehaviour<TObject, TReference> : MonoBehaviour
        where TObject : Object
        where TReference : LocalizedAsset<TObject>, new()
    {
        protected abstract void UpdateAsset(TObject localizedAsset);
    }
}
