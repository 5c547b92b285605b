/*
 * Collects tiles into a group and tracks whether the group may fall: the flag starts true and
 * turns false for good once any added tile reports that it blocks falling.
 */
using System.Collections.Generic;

namespace BubbleShooter
{
    public class ConnectedGroupList
    {
        public bool CanFallDown;
        public List<Tile> tilesList;

        public ConnectedGroupList()
        {
            this.CanFallDown = true;
            this.tilesList = new List<Tile>();
        }

        public void Add(Tile tile)
        {
            if (this.CanFallDown)
            {
                if (tile.GetIsBlockFallDown())
                {
                    this.CanFallDown = false;
                }
            }
            this.tilesList.Add(tile);
        }
    }
}
