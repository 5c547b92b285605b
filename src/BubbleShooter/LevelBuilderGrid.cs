using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// The bubble builder's board, laid out as the game's grid: rows Y 1 (top) to 50, X 0-9, odd
    /// rows without X 0 and even rows shifted half a cell right. Cell X Y lies at local point
    /// (X, -Y), plus 0.5 in X on even rows.
    /// </summary>
    public class LevelBuilderGrid : MonoBehaviour
    {
        public static LevelBuilderGrid instance;

        public LevelBuilderGridCell CellPrefab;

        public List<LevelBuilderGridCell> AllCells = new List<LevelBuilderGridCell>();
        // [row][x], row Y-1; null where a row has no cell.
        public List<List<LevelBuilderGridCell>> AllCellsDic = new List<List<LevelBuilderGridCell>>();

        void Awake()
        {
            instance = this;
            for (int y = 1; y <= GameGrid.MaxGameRowsY; y++)
            {
                var row = new List<LevelBuilderGridCell>();
                AllCellsDic.Add(row);
                for (int x = 0; x < GameGrid.MaxGameRowsX; x++)
                {
                    LevelBuilderGridCell cell = null;
                    if (y % 2 == 0 || x > 0)
                    {
                        cell = Instantiate(CellPrefab, transform);
                        cell.name = "Cell " + x + " " + y;
                        cell.transform.localPosition = new Vector3(x + (y % 2 == 0 ? 0.5f : 0), -y);
                        cell.IndexX = x;
                        cell.IndexY = y;
                    }
                    row.Add(cell);
                    AllCells.Add(cell);
                }
            }

            // Neighbours as in the game's Tile: the same row left and right, and the rows above
            // and below at x-1,x on odd rows and x,x+1 on even rows.
            foreach (var cell in AllCells)
            {
                if (cell == null) continue;
                int shift = cell.IndexY % 2 == 0 ? 0 : -1;
                AddNeighbor(cell, cell.IndexX - 1, cell.IndexY);
                AddNeighbor(cell, cell.IndexX + 1, cell.IndexY);
                for (int dy = -1; dy <= 1; dy += 2)
                {
                    AddNeighbor(cell, cell.IndexX + shift, cell.IndexY + dy);
                    AddNeighbor(cell, cell.IndexX + shift + 1, cell.IndexY + dy);
                }
            }
        }

        void AddNeighbor(LevelBuilderGridCell cell, int x, int y)
        {
            if (x < 0 || x >= GameGrid.MaxGameRowsX || y < 1 || y > GameGrid.MaxGameRowsY || AllCellsDic[y - 1][x] == null)
                return;
            cell.Neighbors.Add(AllCellsDic[y - 1][x]);
        }

        /// <summary>
        /// True when every ball (a cell with a main piece) hangs, through neighbouring balls, from
        /// the top row or from a balloon, which holds its group up in the game.
        /// </summary>
        public bool SearchUnconnectedBalls()
        {
            var connected = new HashSet<LevelBuilderGridCell>();
            foreach (var cell in AllCells)
            {
                if (cell != null && cell.MainType != 0 && (cell.IndexY == 1 ||
                    GameGrid.GetMainTypeFromLevelBuilderData(cell.MainType) == BallBaseLogic.BallObjectType.BALLOON))
                    Spread(cell, connected);
            }
            return AllCells.TrueForAll(c => c == null || c.MainType == 0 || connected.Contains(c));
        }

        void Spread(LevelBuilderGridCell cell, HashSet<LevelBuilderGridCell> connected)
        {
            if (cell.MainType == 0 || !connected.Add(cell)) return;
            foreach (var neighbor in cell.Neighbors)
                Spread(neighbor, connected);
        }
    }
}
