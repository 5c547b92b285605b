using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the menu panels. Show switches the panel's object on and hides the panel that was in;
/// IsMoving holds while it enters, then OnFinishEnter runs. Hide switches it off. Closing a panel
/// (OnClickClosePanel) shows its ShowAfterClose, whose PanelShowMeAfterClose points back at it.
/// </summary>
public class MenuPanel : MonoBehaviour
{
    const float EnterTime = 0.3f;

    public MenuPanel ShowAfterClose;
    public MenuPanel PanelShowMeAfterClose;

    public bool IsMoving { get; private set; }

    public virtual void Show()
    {
        MenuPanel current = PanelController.instance.CurrentlyIn;
        if (current != null && current != this)
        {
            current.Hide();
        }
        PanelController.instance.CurrentlyIn = this;
        gameObject.SetActive(true);
        StartCoroutine(Enter());
    }

    IEnumerator Enter()
    {
        IsMoving = true;
        yield return new WaitForSeconds(EnterTime);
        IsMoving = false;
        OnFinishEnter();
    }

    public virtual void Hide()
    {
        IsMoving = false;
        if (PanelController.instance.CurrentlyIn == this)
        {
            PanelController.instance.CurrentlyIn = null;
        }
        gameObject.SetActive(false);
    }

    public virtual void OnFinishEnter()
    {
    }

    public void OnClickClosePanel()
    {
        Hide();
        // Closed for good: the panel that was to bring this one back no longer does.
        if (PanelShowMeAfterClose != null)
        {
            PanelShowMeAfterClose.ShowAfterClose = null;
            PanelShowMeAfterClose = null;
        }
        MenuPanel next = ShowAfterClose;
        ShowAfterClose = null;
        if (next != null)
        {
            next.PanelShowMeAfterClose = null;
            next.Show();
        }
    }
}
