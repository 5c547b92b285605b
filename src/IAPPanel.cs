using UnityEngine;

/// <summary>
/// The coin shop: pack i is the store product "coins" + (i + 1) and gives iapAmounts[i] coins once
/// the store reports it paid.
/// </summary>
public class IAPPanel : MenuPanel, IManageStart
{
    public static IAPPanel instance;
    public static int[] iapAmounts = { 40, 100, 250, 600 };

    public void ManageStart()
    {
        instance = this;
    }

    public int Priority()
    {
        return 0;
    }

    /// <summary>
    /// The shop opens only in a scene that has one.
    /// </summary>
    public static bool CanShow()
    {
        return instance != null;
    }

    /// <summary>
    /// Opens the shop over panel, which comes back when the shop closes.
    /// </summary>
    public static void ShowFrom(MenuPanel panel)
    {
        if (!CanShow())
            return;
        instance.ShowAfterClose = panel;
        panel.PanelShowMeAfterClose = instance;
        instance.Show();
    }

    public void OnClickBuy(int pack)
    {
        Audio.instance.playSound("Click", 0.05f);
        IAPController.instance.BuyIAP("coins" + (pack + 1), () =>
        {
            PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + iapAmounts[pack]);
            if (PanelController.instance.GameCurrencyPanel != null)
            {
                PanelController.instance.GameCurrencyPanel.UpdateAmount();
            }
        });
    }
}
