using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BubbleShooter
{
    /// <summary>
    /// Out of moves in any of the three games: buy MovesAmount more moves for Price coins, or give
    /// up and lose the level. The running game's answers are wired in its scene: MoreMoves to its
    /// OnMoreMoves, Lost to its lose method.
    /// </summary>
    public class NoMovesPanel : MenuPanel, IManageStart
    {
        public class MovesEvent : UnityEvent<int> { }

        public static NoMovesPanel instnace;
        public int MovesAmount = 5;
        public int Price = 9;
        public Text PriceText;
        public MovesEvent MoreMoves = new MovesEvent();
        public UnityEvent Lost = new UnityEvent();

        public int Priority()
        {
            return 0;
        }

        public void ManageStart()
        {
            instnace = this;
            PriceText.text = "+" + MovesAmount + " moves: " + Price;
        }

        /// <summary>
        /// With too few coins nothing is sold and the coin shop opens, this panel coming back after it.
        /// </summary>
        public void BuyMovesOnClick()
        {
            int coins = PlayerPrefs.GetInt("cur");
            if (coins < Price)
            {
                IAPPanel.ShowFrom(this);
                return;
            }
            PlayerPrefs.SetInt("cur", coins - Price);
            Hide();
            MoreMoves.Invoke(MovesAmount);
        }

        public void GiveUpOnClick()
        {
            Hide();
            Lost.Invoke();
        }
    }
}
