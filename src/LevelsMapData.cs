/// <summary>
/// The levels map's data, kept while another scene plays.
/// </summary>
public static class LevelsMapData
{
    /// <summary>
    /// The map here keeps nothing beyond PlayerPrefs, so there is nothing to store before leaving.
    /// </summary>
    public static void BeforeSceneChange()
    {
    }
}
