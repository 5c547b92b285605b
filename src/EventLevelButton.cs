using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level of an event map: its place (1-based) and the level file it plays. The next level to
/// play shows the active sprite; it and the ones before it can be played, from StartGamePanel.
/// </summary>
public class EventLevelButton : MonoBehaviour
{
    public Text LevelText;
    public Image Background;
    public GameObject[] Stars;
    public int Slot;
    public int FileLevel;
    Action onClicked;

    public void SetLevel(int slot, int fileLevel, Func<int, bool> isMaxLevel, Func<int, bool> isLowerOrMaxLevel, Func<int, int> getStars, Action onClicked)
    {
        Slot = slot;
        FileLevel = fileLevel;
        this.onClicked = onClicked;
        LevelText.text = slot.ToString();
        if (isMaxLevel(slot))
        {
            Background.sprite = ReferanceHandler.instance.EventLevelButtonActive;
        }
        GetComponent<Button>().interactable = isMaxLevel(slot) || isLowerOrMaxLevel(slot);
        for (int i = 0; i < Stars.Length; i++)
        {
            Stars[i].SetActive(i < getStars(slot));
        }
    }

    public void OnClick()
    {
        Audio.instance.playSound("Click", 0.05f);
        Common.GAME_MODE = Common.EGAME_MODE.TREE_EVENT;
        if (onClicked != null)
        {
            onClicked();
        }
        StartGamePanel.instance.SetUp(Slot, FileLevel);
    }
}
