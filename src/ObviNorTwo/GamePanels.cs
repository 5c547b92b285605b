using System.Collections.Generic;
using UnityEngine;

namespace ObviNorTwo
{
    /// <summary>
    /// The in-game boosters of the bottom bar, 1 brush, 2 hammer and 3 wand, owned in the counts kept
    /// under OverRideEvents' boost keys. Its button picks one; the next tapped cell takes it, without
    /// costing a move: the hammer hits that cell, the brush its whole row, and the wand turns a cube
    /// into a colour destroy of its colour and sets it off.
    /// </summary>
    public class BoostsHandler : MonoBehaviour
    {
        public enum BoostsType { non, brush, hammer, wand }

        public static BoostsHandler instance;
        public BoostsType BoostActive;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Picks the booster when one is owned; a second click on it drops it.
        /// </summary>
        public void OnClickBoost(int id)
        {
            if (BoostActive == (BoostsType)id)
                BoostActive = BoostsType.non;
            else if (PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(id)) > 0)
                BoostActive = (BoostsType)id;
        }

        public void UseBoost(Tile tile)
        {
            BoostsType boost = BoostActive;
            // A tap beside the board or on an empty cell keeps the booster.
            if (tile == null || tile.GetMainObject() == null || tile.IsWall())
            {
                GameHandler.instance.CanClick = true;
                return;
            }
            BoostActive = BoostsType.non;
            string key = OverRideEvents.instance.GetBoostKey((int)boost);
            PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) - 1);
            List<Tile> tiles = new List<Tile> { tile };
            if (boost == BoostsType.brush)
            {
                foreach (Tile rowTile in Board.instance.GetRowY(tile.GetY()))
                    if (rowTile != tile && rowTile.GetMainObject() != null)
                        tiles.Add(rowTile);
            }
            PlayObjectBaseLogic cube = tile.GetMainObject();
            if (boost == BoostsType.wand && cube.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
            {
                cube.DestroySelfDisableEffect(true);
                Board.instance.CommonCreateNewPlayObject(tile, PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY, cube.SubType, false, true);
            }
            GameHandler.instance.StartLogic(tiles, true);
        }
    }

    /// <summary>
    /// Holds a boost combo while its boosts fly together onto the tapped cell: 0.5 s, or 0.8 s when
    /// a colour destroy is in it.
    /// </summary>
    public class BoostCombineEffect : MonoBehaviour
    {
        public static BoostCombineEffect instance;
        public Tile TileClicked;

        void Awake()
        {
            instance = this;
        }

        public void SetTileClicked(Tile tile)
        {
            TileClicked = tile;
        }

        public void StartEffect(CounterByReferance counter, int colorDestroyCount)
        {
            counter.counter++;
            TasksManager.CreateTimedTask(true, colorDestroyCount > 0 ? 0.8f : 0.5f, null).AddAction(delegate
            {
                counter.counter--;
            });
        }
    }

    /// <summary>
    /// The in-game tutorial of the first levels: GameHandler switches on one of its pages (MISSLE_T,
    /// BOMB_T, DISCO_T), each an animated tutorial, and shows it.
    /// </summary>
    public class TutorialInGamePanel : MenuPanel, IManageStart
    {
        public static TutorialInGamePanel instance;
        public bool showed;

        public int Priority()
        {
            return 0;
        }

        public void ManageStart()
        {
            instance = this;
        }

        public override void Show()
        {
            showed = true;
            base.Show();
        }
    }

    /// <summary>
    /// The trace of the bot player; no bot runs in this build.
    /// </summary>
    public static class ObviNor2Bot
    {
        public static void Log(string message)
        {
        }
    }
}
