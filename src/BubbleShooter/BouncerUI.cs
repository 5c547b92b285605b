/*
 * Shows a bouncer sized to the ball scale. It is rotated to match its direction, and Bounce plays
 * a hit clip and places an effect at its spot.
 */
using UnityEngine;

namespace BubbleShooter
{
    public class BouncerUI : BallBaseUI
    {
        public SpriteRenderer MainSprite;
        public AnimationClip[] clips;

        private Animation anim;

        public override void OnCreate()
        {
            transform.localScale = GraphicHelper.GetScaleToBallSize(MainSprite.sprite);
            // The diagonal bouncers are turned 60 degrees one way or the other so the sprite
            // matches the direction reported by the logic.
            if(logicBase.GetChangeDirection() == BallBaseLogic.ChangeDirectionType.DOWNLEFTUPRIGHT) { transform.localEulerAngles = new Vector3(0, 0, -60); }
            if(logicBase.GetChangeDirection() == BallBaseLogic.ChangeDirectionType.DOWNRIGHTTUPLEFT) { transform.localEulerAngles = new Vector3(0, 0, 60); }
            anim = GetComponentInChildren<Animation>();
            foreach(AnimationClip clip in clips)
            {
                clip.legacy = true;
                anim.AddClip(clip, clip.name);
            }

            base.OnCreate();
        }

        public void Bounce()
        {
            anim.Play("hit");

            GameObject effect = ReferanceHandler.Get(ReferanceHandler.instance.CreationEffect);
            // The effect gets the bouncer's parent, so it sits in the same space as the bouncer.
            effect.transform.SetParent(transform.parent);
            effect.transform.position = transform.position;
            effect.SetActive(true);
        }
    }
}
