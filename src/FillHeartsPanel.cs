/*
 * Runs a panel that refills lives for coins. `ManageStart` sets the price from the first IAP
 * amount. A purchase either sends the player to the coin shop, with each panel set to reopen the
 * other, or deducts the coins from the "cur" preference, adds lives, and runs the action passed to
 * `ShowWithAction`. The currency panel is shown when this panel finishes entering and is hidden
 * whenever it hides.
 */
using UnityEngine;
using UnityEngine.UI;

public class FillHeartsPanel : MenuPanel, IManageStart
{

    #region RegionValues

    public static FillHeartsPanel instance;
    public Text PriceText;
    private int price;

    #endregion RegionValues
    private System.Action OnBuyAction;
    public override string ToString()
    {
        return base.gameObject.name;
    }

    public int Priority()
    {
        return 0;
    }

    public void ManageStart()
    {
        Init();
    }

    private void Init()
    {
        instance = this;
        price = IAPPanel.iapAmounts[0];
        PriceText.text = "Only " + price.ToString();
    }

    public void OnClickBuy()
    {
        // Clicks are ignored while the panel is still animating.
        if (IsMoving)
        {
            return;
        }

        Audio.instance.playSound("Click", 0.05f);
        int curMoney = PlayerPrefs.GetInt("cur");
        // A balance below the price opens the coin shop; one equal to it pays.
        if (price > curMoney)
        {
            if (IAPPanel.CanShow())
            {
                PanelShowMeAfterClose = IAPPanel.instance;
                IAPPanel.instance.ShowAfterClose = this;
                Hide();
                IAPPanel.instance.Show();
            }
        }
        else
        {
            // For example, a balance of 12 and a price of 9 stores 3.
            curMoney = curMoney - price;
            PlayerPrefs.SetInt("cur", curMoney);
            OnBuy();
            if (PanelController.instance.GameCurrencyPanel != null)
            {
                PanelController.instance.GameCurrencyPanel.UpdateAmount();
                PanelController.instance.GameCurrencyPanel.Hide();
            }
            if (Common.instance != null && Common.instance.CurrencyText != null)
            {
                Common.instance.CurrencyText.text = curMoney.ToString();
            }
            Hide();
        }
    }

    public void ShowWithAction(System.Action action, MenuPanel panel)
    {
        if (panel != null)
        {
            panel.PanelShowMeAfterClose = this;
            ShowAfterClose = panel;
        }
        OnBuyAction = action;
        Show();
    }

    private void OnBuy()
    {
        Hide();
        LivesManager.AddLives();
        // `OnBuyAction` is assigned only in `ShowWithAction`.
        OnBuyAction();
    }

    public override void Hide()
    {
        base.Hide();
        if (PanelController.instance.GameCurrencyPanel != null)
        {
            PanelController.instance.GameCurrencyPanel.Hide();
        }
    }

    public override void OnFinishEnter()
    {
        if (PanelController.instance.GameCurrencyPanel != null)
        {
            PanelController.instance.GameCurrencyPanel.Show();
        }
    }
}
