using System.Collections.Generic;

/// <summary>
/// Event level numbers drawn from a seed, so the same seed always gives the same levels.
/// </summary>
public static class RandomLevelsNumbers
{
    /// <summary>
    /// count rising level numbers from first, each 1 to 3 above the one before.
    /// </summary>
    public static List<int> GetLevelsNumbers(int count, int seed, int first)
    {
        System.Random random = new System.Random(seed);
        List<int> levels = new List<int>();
        int level = first + random.Next(0, 3);
        for (int i = 0; i < count; i++)
        {
            levels.Add(level);
            level += 1 + random.Next(0, 3);
        }
        return levels;
    }
}
