using UnityEngine;
using UnityEngine.SceneManagement;

namespace BubbleShooter
{
    /// <summary>
    /// The Map's way into a bubble level: NextLevelOnClick opens StartGamePanel for the level
    /// after the top one done; PlayOnClick, the panel's play button, sets the level fields from
    /// the panel, uses the chosen start boosts and loads the game.
    /// </summary>
    public class MapLevelStart : MonoBehaviour
    {
        public void NextLevelOnClick()
        {
            int level = PlayerPrefs.GetInt("mlc") + 1;
            Common.GAME_MODE = Common.EGAME_MODE.NORMAL;
            StartGamePanel.instance.SetUp(level, level);
        }

        public void PlayOnClick()
        {
            StartGamePanel panel = StartGamePanel.instance;
            GameHandler.LevelNumber = panel.LevelNumber;
            GameHandler.FileLevel = panel.FileLevel;
            GameHandler.BoostData = new StartGameBoostData() { A = Use(panel.Boosts[0]), B = Use(panel.Boosts[1]), C = Use(panel.Boosts[2]) };
            LevelsMapData.BeforeSceneChange();
            SceneManager.LoadScene(OverRideEvents.instance.GetGameSceneName());
        }

        static int Use(StartGameBoostParent boost)
        {
            if (!boost.IsActive())
                return 0;
            boost.OnUse();
            return 1;
        }
    }
}
