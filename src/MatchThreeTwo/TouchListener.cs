/*
 * Turns primary mouse-button or touch input into tile events by projecting the pointer into world
 * space each frame and finding the nearest board tile. A press, and each change of position while
 * held, is reported to GameHandler.OnTouchDownTile, and the release to OnTouchUpTile. Either call
 * may receive null when the pointer is not over a tile.
 */
using UnityEngine;


namespace MatchThreeTwo
{
    public class TouchListener : MonoBehaviour
    {
        private Vector3 lastMousePosition;
        private static Vector3 topRight;
        private static Vector3 downLeft;

        void Start()
        {
            initCorners();
        }
        void initCorners()
        {
            RectTransform rectTransform = Board.instance.BoardParent;
            Vector3[] v = new Vector3[4];
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so indices 0
            // and 2 are opposite corners.
            rectTransform.GetWorldCorners(v);
            downLeft = v[0];
            topRight = v[2];
        }
    
        void Update()
        {
            Vector3 mouse_pos = Input.mousePosition;
            // The z value is the distance in front of the camera used for the projection; it is
            // then flattened to 0.
            mouse_pos.z = 10f;
            Vector3 position = Camera.main.ScreenToWorldPoint(mouse_pos);

            position.z = 0.0f;

            //Handle touch
            if (Input.GetMouseButtonDown(0))
            {
                OnMouseDown(position);
            }
            else if (Input.GetMouseButton(0))
            {
                // Only a changed position is reported while held, so a still finger does not
                // repeat the same tile each frame.
                if(lastMousePosition != position)
                {
                    OnMouseMoved(position);
                }
            }
            else if(Input.GetMouseButtonUp(0))
            {
                OnMouseUp(position);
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
        static public Tile GetTileFromTouch(Vector3 position)
        {
            Tile closest = Board.instance.BoardTiles[0][0];
            // Giving the point the tile's depth makes the distances depend on board-plane position
            // alone.
            position.z = closest.GetPosition().z;
            for(int i = 0; i < Board.instance.BoardTiles.Count; i++)
            {
                for(int j = 0; j < Board.instance.BoardTiles[i].Count; j++)
                {
                    Tile tempTile = Board.instance.BoardTiles[i][j];
                    float distToTemp = Vector3.Distance(position, tempTile.GetPosition());
                    float distToClosest = Vector3.Distance(position, closest.GetPosition());
                    // The strict comparison keeps the earlier tile on a tie.
                    if(distToTemp < distToClosest)
                    {
                        closest = tempTile;
                    }
                }
            }
            // Points farther than 0.6 tile sizes from the nearest centre count as off the board;
            // with a tile size of 1, a point 0.7 away returns null.
            if(Vector3.Distance(closest.GetPosition(), position) > Board.instance.GetWorldTileSize() * 0.6f)
            {
                closest = null;
            }
            return closest;
        }
    }
}
