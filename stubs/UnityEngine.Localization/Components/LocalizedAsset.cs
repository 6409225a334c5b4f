// Stand-in for LocalizedAsset<T>, a reference to an asset table entry (Unity Localization); placed where LocalizeFont finds it.
using System;

namespace UnityEngine.Localization.Components
{
    [Serializable]
    public class LocalizedAsset<TObject> where TObject : Object
    {
    }
}
