using UnityEngine;

namespace BubbleShooter
{
    public static class GraphicHelper
    {
        /// <summary>
        /// The scale that makes the sprite one ball wide (GameGrid.BallRadius is the width of a
        /// cell).
        /// </summary>
        public static Vector3 GetScaleToBallSize(Sprite sprite)
        {
            return Vector3.one * (GameGrid.instance.BallRadius / sprite.bounds.size.x);
        }
    }
}
