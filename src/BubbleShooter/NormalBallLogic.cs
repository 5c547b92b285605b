namespace BubbleShooter
{
    /// <summary>
    /// A coloured bubble: it matches its colour, and when it breaks it breaks the pieces beside it
    /// that a neighbour can break.
    /// </summary>
    public class NormalBallLogic : BallBaseLogic
    {
        public override bool GetCanBeUsedForColorMatch() { return true; }
        public override bool GetCanHitNeighbor() { return true; }
    }
}
