// The timings the players read from the game.
internal partial class CGameTe
{
    // A computer player's reaction: 0.2 s of steps.
    internal static int ReactionFrames
    {
        // ToInt turns the product into whole steps.
        get { return (FixedConst.cyk(20) * StepsPerSecond).ToInt(); }
    }

    // The fade of a player's marker and mirror (s), as the animator's cross-fade.
    internal static float FadeTime = 0.15f;
}
