using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// Burns every ball on its path (InputHandler lets its ray go through them) and flies off.
    /// </summary>
    public class FireBallLogic : BallBaseLogic
    {
        public override bool GetIsBoost() { return true; }
        public override bool GetIsHitAll() { return true; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.FIREBALL).GetComponent<BallBaseUI>(); }
    }

    /// <summary>
    /// Rockets land like a ball, then break the whole row they landed in.
    /// </summary>
    public class MisslesLogic : BallBaseLogic
    {
        public override bool GetIsBoost() { return true; }
        public override bool GetIsHitAll() { return true; }
        public override bool GetCanHitNeighbor() { return true; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.ROCKETS).GetComponent<BallBaseUI>(); }

        public override List<Tile> GetHitableTiles()
        {
            List<Tile> row = new List<Tile>();
            foreach (List<Tile> column in GameGrid.instance.BallCellsGrid)
                if (column[CurrentTile.Y] != null && column[CurrentTile.Y] != CurrentTile)
                    row.Add(column[CurrentTile.Y]);
            return row;
        }
    }

    /// <summary>
    /// Takes the colour of the first ball it hits (GameHandler sets ColorToHit) and breaks every
    /// ball of that colour.
    /// </summary>
    public class MultiColorBombLogic : BallBaseLogic
    {
        public BallObjectColor ColorToHit;

        public override bool GetIsBoost() { return true; }
        public override bool GetIsHitAll() { return true; }
        public override bool GetCanHitNeighbor() { return true; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.MULTI_COLOR_BOMB).GetComponent<BallBaseUI>(); }

        public override List<Tile> GetHitableTiles()
        {
            List<Tile> tiles = new List<Tile>();
            foreach (List<Tile> column in GameGrid.instance.BallCellsGrid)
                foreach (Tile tile in column)
                    if (tile != null && tile != CurrentTile && tile.GetBallForColorMatch() != null && tile.GetBallForColorMatch().ColorType == ColorToHit)
                        tiles.Add(tile);
            return tiles;
        }
    }
}
