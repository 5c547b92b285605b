public class UpdateRewardPanel : 
  MenuPanel,
  IManageStart
{
    public static UpdateRewardPanel instance;
    
    public void ManageStart () => this.Startt ();

    public int Priority () => 0;
    /// <summary>
    /// Publishes this panel through instance; the latest ManageStart call wins.
    /// </summary>
    private void Startt () => UpdateRewardPanel.instance = this;
}
