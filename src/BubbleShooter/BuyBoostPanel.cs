using UnityEngine.UI;

namespace BubbleShooter
{
    /// <summary>
    /// The in-game boost shop: ObviNor's boost panel selling an uncharged boost for
    /// BoostGui.BoostPrice coins; the bought boost is ready at once.
    /// </summary>
    public class BuyBoostPanel : ObviNor.BuyBoostPanel, IManageStart
    {
        public static new BuyBoostPanel instance;

        public new void ManageStart()
        {
            base.ManageStart();
            instance = this;
        }

        public void SetUp(BoostGui boost)
        {
            SetUp(boost.GetComponent<Image>().sprite, boost.BoostName, BoostGui.BoostPrice, boost.OnReady);
            Show();
        }
    }
}
