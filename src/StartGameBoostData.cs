/// <summary>
/// The start boosts chosen on the start panel, one count per slot.
/// </summary>
public class StartGameBoostData
{
    public int A, B, C;
}
