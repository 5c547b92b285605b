using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BubbleShooter
{
    /// <summary>
    /// The end of a level in any of the three games: won or lost, the score, and the way back to
    /// the running game's map.
    /// </summary>
    public class GameOverPanel : MenuPanel, IManageStart
    {
        public static GameOverPanel instnace;
        public Text TitleText;
        public Text ScoreText;
        public GameObject Reward;
        public Text RewardText;
        /// <summary>Coins given with the reward of a first win of every third level.</summary>
        public const int RewardCoins = 10;

        public int Priority()
        {
            return 0;
        }

        public void ManageStart()
        {
            instnace = this;
        }

        public void SetUp(GameOverData data)
        {
            SetUp(data.win, data.reward, data.score, data.movesUsed);
        }

        public void SetUp(bool win, bool reward, int score, int movesUsed)
        {
            TitleText.text = win ? "Level complete" : "Level failed";
            ScoreText.text = score.ToString();
            Reward.SetActive(reward);
            if (reward)
            {
                PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + RewardCoins);
                RewardText.text = "+" + RewardCoins;
            }
            Show();
            AdsManager.CheckShowGameOverAd();
        }

        public void ContinueOnClick()
        {
            LevelsMapData.BeforeSceneChange();
            SceneManager.LoadScene(OverRideEvents.instance.GetMapSceneName());
        }
    }
}
