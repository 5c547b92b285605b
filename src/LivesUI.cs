/*
 * Shows the live count and refill countdown from LivesManager, refreshed every frame, and opens
 * the refill panel on click when lives are not full.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class LivesUI : MonoBehaviour
{
    public Text LivesCountText;
    public Text LivesTimeText;

    void Start()
    {
        // Fills both texts before the first frame is drawn.
        Update();
    }

    void Update()
    {
        LivesCountText.text = LivesManager.GetLivesLeft().ToString();
        LivesTimeText.text = LivesManager.GetNextLivesTimeString();
    }

    public void OnClickFillLives()
    {
        Audio.instance.playSound("Click", 0.05f);

        if (!LivesManager.IsLivesFull())
        {
            FillHeartsPanel.instance.ShowWithAction(() =>
            {
            }, null);
        }
    }
    static Action ade;
}
