// Stand-in for DOTween's DOTween class: runs every live tween on the engine's game clock.
// Not DOTween's code; only the members the game calls.
namespace DG.Tweening
{
    public static class DOTween
    {
        // Called by the player loop once a frame.
        internal static void Tick() { }

        internal static void Reset() { }
    }
}
