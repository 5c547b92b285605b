/*
 * Describes a balloon, which only same-colored or hit-all shots can hit. It takes part in color
 * matches, can hit its neighbors, and blocks falling. It passes through only when
 * BlocksPassThrough is false.
 */
using System;
using UnityEngine;

namespace BubbleShooter
{
    public class BalloonLogic : BallBaseLogic
    {
        /// <summary>
        /// Pass-through is allowed only when BlocksPassThrough is false.
        /// </summary>
        public override bool GetIsPassThrough()
        {
            if (BlocksPassThrough)
            {
                return false;
            }
            return true;
        }

        public override CanBeHitTypes GetCanBeHitType()
        {
            return CanBeHitTypes.SAME_COLOR;
        }
        public override bool GetCanHitNeighbor()
        {
            return true;
        }
        public override bool GetCanBeUsedForColorMatch()
        {
            return true;
        }
        public override bool GetIsBlockFallDown()
        {
            return true;
        }

        public override BallBaseUI CreatePlayObjectUI()
        {
            return UnityEngine.Object.Instantiate(PrefabReferance.instance.BALLOON).GetComponent<BallBaseUI>();
        }
    }
}
