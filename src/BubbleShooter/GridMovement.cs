/*
 * Scrolls this object's transform, which carries the ball grid, up or down so the balls sit
 * between a top limit and a point above the shooter. Create first lowers the grid, caches the top
 * edge and then runs CalculateMovementDown. That method picks the smaller of two gaps and starts
 * MoveGridC, which lerps the transform and tells tiles when a downward move starts and ends. Each
 * path clears InputHandler's BallShooted flag once the grid is settled. Relies on the GameGrid,
 * PlayerHandler and InputHandler singletons already being set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    public class GridMovement : MonoBehaviour
    {
        public static GridMovement instance;

        public Transform TopEdge;
        public Transform LowestEdge;
        [HideInInspector]
        public bool BallsReady;

        /// <summary>
        /// Set only in Create, and read through GetScreenHighestY, so Create must run before any
        /// movement is calculated.
        /// </summary>
        Vector3 cachedTopScreenPos;

        void Awake()
        {
            instance = this;
        }

        public void Create()
        {
            float highestY = GameGrid.instance.GetHighestBallY();
            float lowestY = LowestEdge.transform.position.y;
            float distance = highestY - lowestY;
            // Lowers the grid by the gap from the highest ball to LowestEdge plus three radii,
            // e.g. highest 5, edge -3, radius 0.5 gives a drop of 9.5.
            base.transform.position -= new Vector3(0, distance + GameGrid.instance.BallRadius * 3f, 0);

            cachedTopScreenPos = TopEdge.transform.position;

            CalculateMovementDown();
            // Invoked by method name, so renaming ShowPopBubbles would silently stop the panel
            // from showing.
            this.Invoke("ShowPopBubbles", 1f);
        }

        void ShowPopBubbles()
        {
            ObviNor.UIStartObjectivesPanel.instance.Show(delegate ()
            {

            });
        }

        public float GetScreenHighestY()
        {
            // The top limit sits 0.425 ball radii below the cached top edge.
            return cachedTopScreenPos.y - GameGrid.instance.BallRadius * 0.425f;
        }

        public void CalculateMovementDown()
        {
            float playerY = PlayerHandler.instance.ShootingBallPos.position.y;
            float lowestBallY = GameGrid.instance.GetLowsetBallY();
            float highestBallY = GameGrid.instance.GetHighestBallY();
            float screenHighest = this.GetScreenHighestY();

            // hDistance is how far the highest ball is above the top limit; lDistance is how far
            // the lowest ball is above a line five radii above the shooter.
            float hDistance = highestBallY - screenHighest;
            float lDistance = lowestBallY - (playerY + GameGrid.instance.BallRadius * 5f);

            float finalDistance;
            // Example: highest 6, limit 4 gives hDistance 2; lowest 3, player -5, radius 0.5 gives
            // lDistance 5.5; the highest ball is above the player, so the grid moves by -2.
            if (hDistance < lDistance) // highest one is closest
            {
                finalDistance = hDistance;
                if (highestBallY < playerY)
                {
                    finalDistance = Mathf.Abs(finalDistance);
                }
                else
                {
                    finalDistance = -finalDistance;
                }
            }
            else
            {
                finalDistance = lDistance;
                if (lowestBallY < playerY)
                {
                    finalDistance = Mathf.Abs(finalDistance);
                }
                else
                {
                    finalDistance = -finalDistance;
                }
            }

            // Moves under 0.1 units are skipped, and shooting is re-enabled at once.
            if (Mathf.Abs(finalDistance) > 0.1f)
            {
                StartCoroutine(MoveGridC(finalDistance));
            }
            else
            {
                InputHandler.instance.BallShooted = false;
            }
        }

        IEnumerator MoveGridC(float amount)
        {
            float startTime = Time.time;
            float normalize = 0;
            // Speed is 6 units per second; amount is always above 0.1 here, so the duration is
            // positive.
            float overTime = Mathf.Abs(amount) / 6;

            Vector3 startPosition = transform.position;
            Vector3 targetPosition = startPosition;
            targetPosition.y += amount;

            // Only downward moves collect tiles: those below this bound get notified, and lowestY
            // drops to the lowest such tile.
            float highestY = this.GetScreenHighestY() + GameGrid.instance.BallRadius * 2f + Mathf.Abs(amount);
            float lowestY = highestY;

            List<Tile> tilesToAnimate = new List<Tile>();
            if (amount < 0)
            {
                // Assumes every row has as many columns as row 0.
                for (int c = 0; c < GameGrid.instance.BallCellsGrid[0].Count; c++)
                {
                    for (int r = 0; r < GameGrid.instance.BallCellsGrid.Count; r++)
                    {
                        if (GameGrid.instance.BallCellsGrid[r][c] != null)
                            if (GameGrid.instance.BallCellsGrid[r][c].BallsInTile.Count > 0)
                            {
                                Tile tile = GameGrid.instance.BallCellsGrid[r][c];
                                if (tile.GetWorldPosition().y < highestY)
                                {
                                    tilesToAnimate.Add(tile);
                                }

                                if (tile.GetWorldPosition().y < lowestY)
                                {
                                    lowestY = tile.GetWorldPosition().y;
                                }
                            }

                    }
                }
            }

            for (int i = 0; i < tilesToAnimate.Count; i++)
            {
                tilesToAnimate[i].OnMoveBoardStart(highestY, lowestY);
            }

            while (normalize < 1)
            {
                normalize = (Time.time - startTime) / overTime;
                // Clamping lets the last frame land exactly on the target.
                normalize = normalize > 1 ? 1 : normalize;
                transform.position = Vector3.Lerp(startPosition, targetPosition, normalize);
                yield return null;
            }

            // Shifts both bounds by the distance moved so they match the tiles' new positions.
            highestY -= Mathf.Abs(amount);
            lowestY -= Mathf.Abs(amount);
            for (int i = 0; i < tilesToAnimate.Count; i++)
            {
                tilesToAnimate[i].OnMoveBoardEnd(highestY, lowestY);
            }

            transform.position = targetPosition;

            InputHandler.instance.BallShooted = false;
            // Marks the grid ready after its first completed move.
            if (!BallsReady)
            {
                BallsReady = true;
            }
        }
    }
}
