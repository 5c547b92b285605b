namespace BubbleShooter
{
    /// <summary>
    /// What the shell asks of the bubble shooter: the moves and file level of the level in play,
    /// and the level fields StartGamePanel's play button sets. Its levels are the files
    /// Assets/JsonBubbles/FILELEVEL.json, read by GameHandler.
    /// </summary>
    public class BubbleOverRideEvents : OverRideEvents
    {
        public override int GetMovesUsed()
        {
            return GameHandler.instance.MovesUsed;
        }

        public override int GetHandlerFileLevel()
        {
            return GameHandler.FileLevel;
        }

        protected override void SetLevelFields(int levelNumber, int fileLevel, StartGameBoostData boosts)
        {
            GameHandler.LevelNumber = levelNumber;
            GameHandler.FileLevel = fileLevel;
            GameHandler.BoostData = boosts;
        }
    }
}
