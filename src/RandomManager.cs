/// <summary>
/// Random numbers for the three games, set up again at each level start. Play draws from a seed
/// picked in [minSeed, maxSeed); the board's first deal from the fixed boardSeed, so a level is
/// laid out the same way each time.
/// </summary>
public static class RandomManager
{
    static System.Random play = new System.Random();
    static System.Random board = new System.Random();

    public static void Init(int minSeed, int maxSeed, int boardSeed)
    {
        play = new System.Random(new System.Random().Next(minSeed, maxSeed));
        board = new System.Random(boardSeed);
    }

    /// <summary>min included, max excluded.</summary>
    public static int GetRandom(int min, int max)
    {
        return play.Next(min, max);
    }

    public static int GetBoardCreationRandom(int min, int max)
    {
        return board.Next(min, max);
    }
}
