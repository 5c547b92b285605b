/*
 * Shows a balloon whose sprite follows its color and sized to the ball scale. It registers its
 * animation clips as looping legacy clips and starts the idle clip after a random delay of 0 to 1
 * second, so balloons created together are not animated in step.
 */
using System;
using UnityEngine;

namespace BubbleShooter
{
    public class BalloonUI : BallBaseUI
    {
        public SpriteRenderer MainSprite;

        public Sprite[] BubblesSprites;

        private Animation anim;
        public AnimationClip[] clips;

        public override void OnCreate()
        {
            // Colors start at 1, so color A uses sprite index 0.
            MainSprite.sprite = BubblesSprites[((int)logicBase.ColorType) - 1];
            transform.localScale = GraphicHelper.GetScaleToBallSize(MainSprite.sprite);

            anim = GetComponentInChildren<Animation>();
            foreach (AnimationClip clip in clips)
            {
                clip.legacy = true;
                anim.AddClip(clip, clip.name);
            }
            anim.wrapMode = WrapMode.Loop;
            Invoke("Delay", UnityEngine.Random.Range(0f, 1f));

            base.OnCreate();
        }
        private void Delay()
        {
            anim.Play("idle");
        }
    }
}
