// A stand-in for DG.Tweening.DOTween, written from this project's callers.
namespace DG.Tweening
{
    // The project opens this namespace but starts no tween.
    public static class DOTween
    {
    }
}
