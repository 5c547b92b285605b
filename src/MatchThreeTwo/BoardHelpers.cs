using System.Collections;
using System.IO;
using SimpleJSON;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine;

// GameHandler.cs and Tile.cs import these namespaces; this game keeps its classes in MatchThreeTwo.
namespace MatchThree { }
namespace MatchThree.Backend { }
namespace MatchThree.UI { }
namespace Match3.Mission { }

namespace MatchThreeTwo
{
    public static class GraphicHelper
    {
        /// <summary>Where tile (x, y) sits in the board parent: the point Tile.SetPosition gave it.</summary>
        public static Vector3 GetPositionInBoardLocal(int x, int y)
        {
            return Board.GetTile(x, y).transform.localPosition;
        }

        /// <summary>The scale that makes the sprite as wide as the given number of tiles.</summary>
        public static Vector3 GetScaleToTileSize(Sprite sprite, int tiles)
        {
            return Vector3.one * (Board.instance.GetTileSize() * tiles / sprite.bounds.size.x);
        }
    }

    /// <summary>
    /// What the shell asks of the match-3: the moves and file level of the level in play. Its
    /// levels are the files Assets/JsonMatchThree/FILELEVEL.json.
    /// </summary>
    public class MatchThreeTwoOverRideEvents : OverRideEvents
    {
        public override int GetMovesUsed() { return GameHandler.instance.MovesUsed; }
        public override int GetHandlerFileLevel() { return GameHandler.FileLevel; }

        /// <summary>Sets the level the game scene plays next, with the start boosts chosen for it.</summary>
        public static void SetLevel(int levelNumber, int fileLevel, StartGameBoostData boosts)
        {
            GameHandler.LevelNumber = levelNumber;
            GameHandler.FileLevel = fileLevel;
            GameHandler.BoostData = boosts;
            GameHandler.LevelJson = JSON.Parse(File.ReadAllText(Application.dataPath + "/JsonMatchThree/" + fileLevel + ".json")).AsObject;
        }

        protected override void SetLevelFields(int levelNumber, int fileLevel, StartGameBoostData boosts)
        {
            SetLevel(levelNumber, fileLevel, boosts);
        }
    }

    public static class MatchThree2Bot
    {
        /// <summary>The trace of a bot's playthrough; quiet while a person plays.</summary>
        public static void Log(string message)
        {
            if (GameHandler.instance.BotActive)
                Debug.Log("bot: " + message);
        }
    }

    /// <summary>
    /// The in-game boosts of the bottom bar, 1 brush, 2 hammer and 3 wand, owned in the counts kept
    /// under OverRideEvents' boost keys. A button arms one and the next tile touched takes it, with
    /// no move spent: the hammer strikes the tile, the brush its row, and the wand turns a cube into
    /// a colour switch of its colour and sets it off.
    /// </summary>
    public class BoostsHandler : MonoBehaviour
    {
        public static BoostsHandler instance;
        public enum BoostType { None, Brush, Hammer, Wand }
        public BoostType BoostActive = BoostType.None;

        void Awake()
        {
            instance = this;
        }

        /// <summary>Arms an owned boost (1 to 3); a second click disarms it.</summary>
        public void OnClickBoost(int id)
        {
            if (BoostActive == (BoostType)id)
                BoostActive = BoostType.None;
            else if (PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(id)) > 0)
                BoostActive = (BoostType)id;
        }

        public void UseBoost(Tile tile)
        {
            BoostType boost = BoostActive;
            BoostActive = BoostType.None;
            PlayObjectBaseLogic piece = tile.GetMainObject();
            if (piece == null || tile.IsWall())
            {
                GameHandler.instance.CanClick = true;
                return;
            }
            string key = OverRideEvents.instance.GetBoostKey((int)boost);
            PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) - 1);
            if (boost == BoostType.Wand && piece.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
            {
                piece.DestroySelfDisableEffect(true, true);
                Board.instance.CommonCreateNewPlayObject(tile, PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH, piece.SubType, false, true);
            }
            List<Tile> tiles = boost == BoostType.Brush ? Board.instance.GetRowY(tile.GetY(), 0) : new List<Tile>() { tile };
            // The struck pieces go off as the pass's forced hits (GameHandler.DestroyAndMoveRecursive).
            GameHandler.instance.ChangedTiles.Clear();
            for (int i = 0; i < tiles.Count; i++)
            {
                PlayObjectBaseLogic playObject = tiles[i].GetMainObject();
                if (playObject != null && !tiles[i].IsWall())
                {
                    playObject.forceHitOnFinishMatch = true;
                    GameHandler.instance.ChangedTiles.Add(tiles[i]);
                }
            }
            GameHandler.instance.StartLogic(null, true);
        }
    }

    /// <summary>Two specials swapped together: their pieces fly onto the clicked tile, then the combo goes off.</summary>
    public class BoostCombineEffect : MonoBehaviour
    {
        public static BoostCombineEffect instance;
        public List<PlayObjectBaseUI> Pieces = new List<PlayObjectBaseUI>();
        Tile tileClicked;

        void Awake()
        {
            instance = this;
        }

        public void SetTileClicked(Tile tile)
        {
            tileClicked = tile;
        }

        /// <summary>Holds counter for 0.4 s, and 0.3 s more for each colour boost in the combo.</summary>
        public void StartEffect(CounterByReferance counter, int colourBoostCount)
        {
            counter.counter++;
            transform.position = tileClicked.GetPosition();
            StartCoroutine(Play(counter, 0.4f + 0.3f * colourBoostCount));
        }

        IEnumerator Play(CounterByReferance counter, float duration)
        {
            for (int i = 0; i < Pieces.Count; i++)
                GameHandler.instance.StartCoroutine(Pieces[i].MoveTo(transform.position, 0.2f, new CounterByReferance()));
            Pieces.Clear();
            yield return new WaitForSeconds(duration);
            counter.counter--;
        }
    }

    /// <summary>Pieces of a broken wall: a copy of its sprite spins and falls off the board.</summary>
    public class BreakEffect : MonoBehaviour
    {
        public static BreakEffect instance;

        void Awake()
        {
            instance = this;
        }

        /// <summary>Makes the falling copy of a sprite ahead of time.</summary>
        public void Cache(Sprite sprite)
        {
            if (transform.Find(sprite.name) == null)
                Part(sprite);
        }

        public void CreateSpinFallDown(Sprite sprite)
        {
            Transform part = transform.Find(sprite.name);
            if (part == null || part.gameObject.activeSelf)
                part = Part(sprite);
            part.position = transform.position;
            part.gameObject.SetActive(true);
            StartCoroutine(SpinFallDown(part));
        }

        Transform Part(Sprite sprite)
        {
            GameObject part = new GameObject(sprite.name);
            part.AddComponent<SpriteRenderer>().sprite = sprite;
            part.transform.SetParent(transform, false);
            part.SetActive(false);
            return part.transform;
        }

        IEnumerator SpinFallDown(Transform part)
        {
            float startTime = Time.time;
            while (Time.time - startTime < 1)
            {
                part.position += Vector3.down * 10 * (Time.time - startTime) * Time.deltaTime;
                part.localEulerAngles += Vector3.forward * 360 * Time.deltaTime;
                yield return null;
            }
            part.gameObject.SetActive(false);
        }
    }
}
