/// <summary>
/// The map's bonus-levels button leads to the tree event while it is open and not yet won.
/// </summary>
public static class BonusEventHandler
{
    public static bool CanShowEventButton()
    {
        return EventsManager.GetEventsTimes()[Common.EGAME_MODE.TREE_EVENT].GetIsEventOpen() &&
               !TreeEventManager.GetDidWinAndCollectReward();
    }
}
