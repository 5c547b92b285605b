/*
 * Moves bats to random bubbles after each move. A static list tracks the live bats, and a static
 * handler on GameHandler's move-finish event relocates each visible bat to a distinct visible tile
 * holding only a normal bubble, animating through BatUI when a UI exists. Bats leave the list when
 * hit or when they fall.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    public class BatLogic : BallBaseLogic
    {
        private BatUI uiObject;
        public static List<BatLogic> bats = new List<BatLogic>();
        /// <summary>
        /// Makes the first bat created subscribe the shared handler once and clear any bats left in
        /// the list.
        /// </summary>
        public static bool staticEventManaged = false;

        public override void OnCreate()
        {
            base.OnCreate();
            if(staticEventManaged == false)
            {
                staticEventManaged = true;
                bats.Clear();
                GameHandler.instance.OnMoveFinishEvent += OnMoveFinishEvent;
            }

            bats.Add(this);
        }

        /// <summary>
        /// Candidate tiles are visible tiles holding exactly one ball that is a normal bubble. A
        /// bat is movable only while its own tile is visible.
        /// </summary>
        private static void OnMoveFinishEvent(CounterByReferance counter)
        {
            List<Tile> possibleTiles = new List<Tile>(GameGrid.instance.GetVisableTiles());
            List<BatLogic> movableBats = new List<BatLogic>(bats);
            for (int a = movableBats.Count - 1; a >= 0; a--)
            {
                if (possibleTiles.Contains(movableBats[a].CurrentTile) == false)
                {
                    movableBats.RemoveAt(a);
                }
            }
            for (int a = possibleTiles.Count - 1; a >= 0; a--)
            {
                if (possibleTiles[a].BallsInTile.Count == 1)
                {
                    if (possibleTiles[a].GetMainBall() == null || possibleTiles[a].GetMainBall().MainType != BallObjectType.NORMAL_BUBBLE)
                    {
                        possibleTiles.RemoveAt(a);
                    }
                }
                else
                {
                    possibleTiles.RemoveAt(a);
                }
            }

            if (possibleTiles.Count == 0 || movableBats.Count == 0) { return; }

            // Index range of animated bats among those that will get a tile; the sound starts on
            // the first of them and stops on the last.
            int first = -1;
            int last = -1;
            for (int d = 0; d < movableBats.Count && d < possibleTiles.Count; d++)
            {
                BatLogic current = movableBats[d];
                if (current.uiObject == null) { continue; }
                first = first == -1 ? d : first;
                last = d;
            }
            AudioSource sound = null;
            for (int d = 0; d < movableBats.Count; d++)
            {
                BatLogic current = movableBats[d];
                if (possibleTiles.Count == 0) { continue; }
                // Each chosen tile is removed from the candidates, so no two bats land on one
                // tile; bats beyond the number of tiles stay put.
                Tile randomTile = possibleTiles[RandomManager.GetRandom(0, possibleTiles.Count)];
                possibleTiles.Remove(randomTile);

                Action handle = () =>
                {
                    current.SetTile(randomTile);
                };

                if (current.uiObject != null)
                {
                    if(d == first)
                    {
                        sound = Audio.instance.playSound("ObviNor2-alien", 0.2f);
                    }
                    current.uiObject.StartCoroutine(current.uiObject.SwitchTiles(randomTile, handle, counter, d, d == last, sound));
                }
                else
                {
                    handle.Invoke();
                }
            }
        }

        public override void OnHit(BallBaseLogic hitter, CounterByReferance counter)
        {
            // Taken out of the list before the hit resolves, so a destroyed bat is never moved
            // again.
            if (bats.Contains(this)) { bats.Remove(this); }
            base.OnHit(hitter, counter);
        }

        public override void OnFall(CounterByReferance counter, int lowestY)
        {
            if (bats.Contains(this)) { bats.Remove(this); }
            base.OnFall(counter, lowestY);
        }

        public override bool GetExplodeOnHit()
        {
            return true;
        }
        public override bool GetCanBeHitByNeighbor()
        {
            return true;
        }

        public override bool GetIsMain()
        {
            return false;
        }

        public override BallBaseUI CreatePlayObjectUI()
        {
            return uiObject = UnityEngine.Object.Instantiate(PrefabReferance.instance.BAT).GetComponent<BatUI>();
        }
    }
}
