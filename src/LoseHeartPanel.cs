/*
 * A panel whose button runs an action supplied by the caller. When no lives remain and the caller
 * asked for it, the button first offers a refill.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoseHeartPanel : MenuPanel, IManageStart
{
    public static LoseHeartPanel instance;
    Action action;
    public Text ButtonText;
    bool fill;

    public override string ToString()
    {
        return gameObject.name;
    }

    public int Priority()
    {
        return 0;
    }

    public void ManageStart()
    {
        Init();
    }

    void Init()
    {
        instance = this;
    }

    /// <summary>
    /// Links this panel and the given one so each reopens after the other closes. This call must
    /// come before ActOnClick, which invokes the stored action.
    /// </summary>
    public void ShowWitchAction(Action action, string buttonText, MenuPanel panel, bool fill)
    {
        if (panel != null)
        {
            panel.PanelShowMeAfterClose = this;
            ShowAfterClose = panel;
        }

        ButtonText.text = buttonText;
        this.action = action;
        Show();
        this.fill = fill;
    }

    public void ActOnClick()
    {
        Audio.instance.playSound("Click", 0.05f);

        if (LivesManager.GetLivesLeft() == 0 && fill)
        {
            // Passes ActOnClick as the callback so the lives check runs again after the refill
            // panel finishes.
            FillHeartsPanel.instance.ShowWithAction(ActOnClick, this);
        }
        else
        {
            action.Invoke();
        }
    }
}
