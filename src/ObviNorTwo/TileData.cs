/*
 * Plain per-cell record: grid coordinates, existence flag and three play-object codes.
 */
using UnityEngine;

namespace ObviNorTwo
{
    public class TileData
    {
        public int X, Y;
        public bool Exist;

        public int BackPlayObject;
        public int MainPlayObject;
        public int FrontPlayObject;
    }
}
