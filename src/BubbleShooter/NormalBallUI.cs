using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// A normal bubble shows the sprite of its colour (colour A is BubblesSprites[0]).
    /// </summary>
    public class NormalBallUI : BallBaseUI
    {
        public SpriteRenderer MainSprite;
        public Sprite[] BubblesSprites;

        public override void OnCreate()
        {
            MainSprite.sprite = BubblesSprites[((int)logicBase.ColorType) - 1];
            transform.localScale = GraphicHelper.GetScaleToBallSize(MainSprite.sprite);

            base.OnCreate();
        }
    }
}
