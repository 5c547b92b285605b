using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel before a level starts: the level (its number and its file) and the start-boost slots
/// (1-3).
/// </summary>
public class StartGamePanel : MenuPanel, IManageStart
{
    public static StartGamePanel instance;
    public StartGameBoostParent[] Boosts;
    public Text LevelText;
    public int LevelNumber;
    public int FileLevel;

    public void ManageStart()
    {
        instance = this;
    }

    public int Priority()
    {
        return 0;
    }

    public void SetUp(int levelNumber, int fileLevel)
    {
        LevelNumber = levelNumber;
        FileLevel = fileLevel;
        LevelText.text = "Level " + levelNumber;
        Show();
    }

    void OnEnable()
    {
        for (int i = 0; i < Boosts.Length; i++)
        {
            Boosts[i].SetUp(i + 1);
        }
    }
}
