// Stand-in for DG.Tweening.TweenCallback delegates (DOTween).
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);
}
