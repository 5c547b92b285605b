/*
 * Menu panel actions that either show an interstitial ad or quit the application.
 */
using UnityEngine;

public class ExitGamePanel : MenuPanel 
{
    public ExitGamePanel(){}

    public void MoreGames()
    {
        AdsManager.ShowInterstetial();
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}
