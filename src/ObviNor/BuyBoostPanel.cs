/*
 * SetUp fills the icon, name, price and callback, so it must run before a buy click; ManageStart
 * publishes the instance other code reaches.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ObviNor
{
    /// <summary>
    /// Sells a boost for coins ("cur"); with too few coins the coin shop opens instead.
    /// </summary>
    public class BuyBoostPanel : MenuPanel, IManageStart
    {
        public static BuyBoostPanel instance;
        public Image Icon;
        public Text NameText;
        public Text PriceText;
        int price;
        Action onBought;

        public void ManageStart()
        {
            instance = this;
        }

        public int Priority()
        {
            return 0;
        }

        public void SetUp(Sprite icon, string name, int price, Action onBought)
        {
            Icon.sprite = icon;
            NameText.text = name;
            PriceText.text = price.ToString();
            this.price = price;
            this.onBought = onBought;
        }

        public void OnClickBuy()
        {
            Audio.instance.playSound("Click", 0.05f);
            // PlayerPrefs.GetInt returns 0 for a missing key, so with no saved coins any positive
            // price opens the shop.
            int coins = PlayerPrefs.GetInt("cur");
            if (coins < price)
            {
                IAPPanel.ShowFrom(this);
                return;
            }
            // Coins are taken before the callback runs: 120 coins at price 50 leave 70.
            PlayerPrefs.SetInt("cur", coins - price);
            onBought();
            // Closing shows the panel set as ShowAfterClose, if any.
            OnClickClosePanel();
        }
    }
}
