/*
 * Describes a bouncer, which no shot can hit; it reports a change of direction chosen by its color
 * and plays a bounce each time a hit is tested.
 */
using System;
using UnityEngine;

namespace BubbleShooter
{
    public class BouncerLogic : BallBaseLogic
    {
        private BouncerUI uiObject;

        public override CanBeHitTypes GetCanBeHitType()
        {
            return CanBeHitTypes.NON;
        }
        public override ChangeDirectionType GetChangeDirection()
        {
            // Color A turns shots up or down, B and C take the two diagonals, and any other color,
            // NON included, turns them left or right.
            if (ColorType == BallObjectColor.A) { return ChangeDirectionType.UPDOWN; }
            if (ColorType == BallObjectColor.B) { return ChangeDirectionType.DOWNRIGHTTUPLEFT; }
            if (ColorType == BallObjectColor.C) { return ChangeDirectionType.DOWNLEFTUPRIGHT; }
            return ChangeDirectionType.LEFTRIGHT;
        }

        public override BallBaseUI CreatePlayObjectUI()
        {
            return uiObject = UnityEngine.Object.Instantiate(PrefabReferance.instance.BOUNCER).GetComponent<BouncerUI>();
        }

        public override bool GetCanBeHit(BallBaseLogic hitter)
        {
            // Runs on every hit test, even though the answer is always false; uiObject has to
            // exist first.
            uiObject.Bounce();
            return base.GetCanBeHit(hitter);
        }
    }
}
