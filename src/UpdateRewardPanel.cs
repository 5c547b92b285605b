/// <summary>
/// Registers itself as the shared static instance when its managed start runs.
/// </summary>
public class UpdateRewardPanel : 
  MenuPanel,
  IManageStart
{
    public static UpdateRewardPanel instance;
    
    public void ManageStart () => this.Init ();

    public int Priority () => 0;
    private void Init () => UpdateRewardPanel.instance = this;
}
