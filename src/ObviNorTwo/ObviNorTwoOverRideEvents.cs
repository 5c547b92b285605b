using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ObviNorTwo
{
    /// <summary>
    /// What the shell asks of the block game: the moves and file level of the level in play, and
    /// StartGamePanel's play button when this game is selected. Its levels are the files
    /// Assets/JsonObviNorTwo/FILELEVEL.json.
    /// </summary>
    public class ObviNorTwoOverRideEvents : OverRideEvents
    {
        public override int GetMovesUsed()
        {
            return GameHandler.instance.MovesUsed;
        }

        public override int GetHandlerFileLevel()
        {
            return GameHandler.FileLevel;
        }

        protected override void SetLevelFields(int levelNumber, int fileLevel, StartGameBoostData boosts)
        {
            SetLevel(levelNumber, fileLevel, boosts);
        }

        /// <summary>
        /// Sets the level the game scene plays next, with the start boosts chosen for it.
        /// </summary>
        public static void SetLevel(int levelNumber, int fileLevel, StartGameBoostData boosts)
        {
            GameHandler.LevelNumber = levelNumber;
            GameHandler.FileLevel = fileLevel;
            GameHandler.BoostData = boosts;
            GameHandler.LevelJson = SimpleJSON.JSONNode.Parse(File.ReadAllText(Application.dataPath + "/JsonObviNorTwo/" + fileLevel + ".json")).AsObject;
        }
    }
}
