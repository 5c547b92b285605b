/// <summary>
/// One level objective: a piece type and a count.
/// </summary>
public class ObjectiveData
{
    public int type;
    public int count;
}
