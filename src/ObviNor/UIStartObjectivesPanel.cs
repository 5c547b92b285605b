using System;

namespace ObviNor
{
    /// <summary>
    /// Shown as a level starts, over the game's objectives; it closes after two seconds or on a
    /// tap, then runs the callback.
    /// </summary>
    public class UIStartObjectivesPanel : MenuPanel, IManageStart
    {
        public static UIStartObjectivesPanel instance;
        Action onClosed;

        public int Priority()
        {
            return 0;
        }

        public void ManageStart()
        {
            instance = this;
        }

        public void Show(Action onClosed)
        {
            this.onClosed = onClosed;
            Show();
            Invoke("Close", 2f);
        }

        public void Close()
        {
            CancelInvoke("Close");
            Hide();
            if (onClosed != null)
                onClosed();
        }
    }
}
