/// <summary>
/// The hill event: the stars gained by the last win in hill mode.
/// </summary>
public class EventHillManager
{
    public static int LastWinStarsDelta;
}
