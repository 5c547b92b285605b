using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// One cell of the hex grid: its neighbours, the balls in it, and how hits and falls reach
    /// them. Odd rows sit half a ball to the left of even rows.
    /// </summary>
    public class Tile
    {
        public static int GlobalSearchCounter;
        public int SearchCounter;

        public int X;
        public int Y;
        public Vector3 LocalPositionInParent;

        public List<BallBaseLogic> BallsInTile = new List<BallBaseLogic>();
        public List<Tile> Neighbors = new List<Tile>();

        public void SetPositionInGrid(int x, int y)
        {
            X = x;
            Y = y;
            // Same row left and right; the rows above and below touch x-1,x on odd rows and
            // x,x+1 on even rows.
            int shift = y % 2 == 0 ? 0 : -1;
            AddNeighbor(x - 1, y);
            AddNeighbor(x + 1, y);
            for (int dy = -1; dy <= 1; dy += 2)
            {
                AddNeighbor(x + shift, y + dy);
                AddNeighbor(x + shift + 1, y + dy);
            }
        }

        void AddNeighbor(int x, int y)
        {
            var grid = GameGrid.instance.BallCellsGrid;
            if (x < 0 || x >= grid.Count || y < 0 || y >= grid[x].Count || grid[x][y] == null)
                return;
            Neighbors.Add(grid[x][y]);
        }

        public Vector3 GetWorldPosition()
        {
            return GameGrid.instance.BallsParent.TransformPoint(LocalPositionInParent);
        }

        public BallBaseLogic GetMainBall()
        {
            return BallsInTile.Find(b => b.GetIsMain());
        }

        public BallBaseLogic GetBallForColorMatch()
        {
            return BallsInTile.Find(b => b.GetCanBeUsedForColorMatch());
        }

        /// <summary>
        /// Free when nothing in it takes room (winds, belts and spinner parts do not), or when
        /// its main ball is foam, which the shot ball pushes out.
        /// </summary>
        public bool CanAddShootingBall()
        {
            return BallsInTile.TrueForAll(b => !b.UsedForEmptyForFall() || b.MainType == BallBaseLogic.BallObjectType.FOAM);
        }

        public bool IsEmptyForFall()
        {
            return !BallsInTile.Exists(b => b.UsedForEmptyForFall());
        }

        /// <summary>
        /// The top row hangs from the ceiling; a ball such as a balloon holds its group too.
        /// </summary>
        public bool GetIsBlockFallDown()
        {
            return Y == GameGrid.instance.BallCellsGrid[0].Count - 1 || BallsInTile.Exists(b => b.GetIsBlockFallDown());
        }

        /// <summary>
        /// Hits every ball here, highest hit priority first. A ball that breaks and can hit its
        /// neighbours hits the neighbours that can be hit that way, and its hitable tiles (a
        /// bomb's area), each after its distance delay.
        /// </summary>
        public void OnHit(BallBaseLogic hitter, CounterByReferance counter)
        {
            List<BallBaseLogic> balls = new List<BallBaseLogic>(BallsInTile);
            balls.Sort((a, b) => b.GetHitPriority().CompareTo(a.GetHitPriority()));
            foreach (BallBaseLogic ball in balls)
                if (ball.CurrentTile == this)
                    HitBall(ball, hitter, counter);
        }

        void HitBall(BallBaseLogic ball, BallBaseLogic hitter, CounterByReferance counter)
        {
            bool spread = ball.GetCanHitNeighbor();
            // Read before the hit, while the ball still has its tile.
            List<Tile> hitable = spread ? ball.GetHitableTiles() : null;
            List<float> delays = spread ? hitable.ConvertAll(t => ball.GetUIHitDelay(t, hitable)) : null;

            ball.OnHit(hitter, counter);

            if (!spread || ball.CurrentTile != null)
                return;
            foreach (Tile neighbor in Neighbors)
                foreach (BallBaseLogic other in new List<BallBaseLogic>(neighbor.BallsInTile))
                    if (other.GetCanBeHitByNeighbor() && other.CurrentTile == neighbor)
                        neighbor.HitBall(other, ball, counter);
            for (int i = 0; i < hitable.Count; i++)
                GameHandler.instance.StartCoroutine(HitLater(hitable[i], ball, counter, delays[i]));
        }

        static IEnumerator HitLater(Tile tile, BallBaseLogic hitter, CounterByReferance counter, float delay)
        {
            counter.counter++;
            yield return new WaitForSeconds(delay);
            tile.OnHit(hitter, counter);
            counter.counter--;
        }

        /// <summary>
        /// What takes room falls; winds, belts and spinner parts stay.
        /// </summary>
        public void OnBallFall(CounterByReferance counter, int lowestRowY)
        {
            foreach (BallBaseLogic ball in new List<BallBaseLogic>(BallsInTile))
                if (ball.UsedForEmptyForFall())
                    ball.OnFall(counter, lowestRowY);
        }

        /// <summary>
        /// A main ball entering a foam cell pushes the foam out.
        /// </summary>
        public void OnBallEnter(BallBaseLogic ball)
        {
            BallBaseLogic foam = ball.GetIsMain() ? BallsInTile.Find(b => b.MainType == BallBaseLogic.BallObjectType.FOAM) : null;
            BallsInTile.Add(ball);
            if (foam != null)
                foam.ForceDestroy(true, false);
        }

        /// <summary>
        /// A tile that loses a ball is reported to GameHandler, whose fall check starts there.
        /// </summary>
        public void OnBallExit(BallBaseLogic ball)
        {
            BallsInTile.Remove(ball);
            if (!GameHandler.instance.ChangedTiles.Contains(this))
                GameHandler.instance.ChangedTiles.Add(this);
        }

        public void OnMoveBoardStart(float highestY, float lowestY)
        {
            foreach (BallBaseLogic ball in BallsInTile)
                if (ball.GetUI() != null)
                    ball.GetUI().StartCoroutine(ball.GetUI().OnMoveBoardStart(highestY, lowestY));
        }

        public void OnMoveBoardEnd(float highestY, float lowestY)
        {
            foreach (BallBaseLogic ball in BallsInTile)
                if (ball.GetUI() != null)
                    ball.GetUI().StartCoroutine(ball.GetUI().OnMoveBoardEnd(highestY, lowestY));
        }
    }
}
