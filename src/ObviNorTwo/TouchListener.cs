/*
 * Turns primary mouse input into tile touches. Each frame it converts the pointer to world space,
 * reports the nearest tile on press and on each drag to a new point, and reports the tile under
 * the pointer on release. Tile lookup is a linear nearest-centre search that rejects points too
 * far from any tile.
 */
using UnityEngine;

namespace ObviNorTwo
{
    public class TouchListener : MonoBehaviour
    {
        Vector3 lastMousePosition;
        static Vector3 topRight, downLeft;

        private void Start()
        {
            initCorners();
        }

        private void initCorners()
        {
            RectTransform boardParent = Board.instance.BoardParent;
            Vector3[] corners = new Vector3[4];
            boardParent.GetWorldCorners(corners);
            // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that
            // order, so indices 0 and 2 are opposite corners.
            downLeft = corners[0];
            topRight = corners[2];
        }

        void Update()
        {
            Vector3 mousePosition = Input.mousePosition;
            // z = 10 is the distance from the camera used for the conversion; the result is then
            // flattened onto z = 0.
            mousePosition.z = 10;
            mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);
            mousePosition.z = 0;
            if (Input.GetMouseButtonDown(0))
            {
                OnMouseDown(mousePosition);
            }
            else if (Input.GetMouseButton(0))
            {
                // A drag is reported only when the world point has moved since the last report.
                if (lastMousePosition != mousePosition)
                    OnMouseMoved(mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnMouseUp(mousePosition);
            }
        }

        void OnMouseDown(Vector3 mousePosition)
        {
            OnMouseMoved(mousePosition);
        }

        void OnMouseMoved(Vector3 mousePosition)
        {
            lastMousePosition = mousePosition;
            GameHandler.instance.OnTouchDownTile(GetTileFromTouch(mousePosition));
        }

        void OnMouseUp(Vector3 mousePosition)
        {
            GameHandler.instance.OnTouchUpTile(GetTileFromTouch(mousePosition));
        }

        public static Tile GetTileFromTouch(Vector3 position)
        {
            var nearestTile = Board.instance.BoardTiles[0][0];
            // Aligns z with the tiles so distance compares only the board plane. This needs
            // BoardTiles[0][0] to exist.
            position.z = nearestTile.GetPosition().z;

            for (int x = 0; x < Board.instance.BoardTiles.Count; x++)
                for (int y = 0; y < Board.instance.BoardTiles[x].Count; y++)
                {
                    var tile = Board.instance.BoardTiles[x][y];

                    if (Vector3.Distance(position, tile.GetPosition()) < Vector3.Distance(position, nearestTile.GetPosition()))
                        nearestTile = tile;
                }

            // Uses cached tile positions and returns null beyond 0.6 world tile sizes. With a tile
            // size of 1, a point 0.7 from the nearest centre gives null.
            if (Vector3.Distance(nearestTile.GetPosition(), position) > Board.instance.GetWorldTileSize() * 0.6f)
                nearestTile = null;

            return nearestTile;
        }
    }
}
