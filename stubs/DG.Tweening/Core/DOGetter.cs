// Stand-in for DG.Tweening.Core.DOGetter and DOSetter (DOTween).
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);
}
