using System.Collections.Generic;
using UnityEngine;

namespace ObviNorTwo
{
    /// <summary>
    /// A plain coloured cube: it falls, joins same-coloured neighbours into a tappable group, and its
    /// break hits the obstacles next to it. Its sign shows the boost its group would make (1 missile
    /// for 5-6, 2 bomb for 7-8, 3 colour destroy for 9 or more).
    /// </summary>
    public class NormalCubeLogic : PlayObjectBaseLogic
    {
        int sign;

        public override bool GetCanBeTouched() { return true; }
        public override bool GetIsFallDown() { return true; }
        public override bool GetCanHitNeighbor() { return true; }

        public override string GetSpriteName()
        {
            return base.GetSpriteName() + (sign > 0 ? "_S" + sign : "");
        }

        public override void OnChangeCubeSign(int nearMatchColorsCount)
        {
            sign = nearMatchColorsCount >= 9 ? 3 : nearMatchColorsCount >= 7 ? 2 : nearMatchColorsCount >= 5 ? 1 : 0;
            if (ui != null)
                ui.Refresh();
        }

        public override void MoveToCenter(Vector3 center, CounterByReferance counter)
        {
            if (ui != null)
                ui.MoveTo(center, counter);
        }
    }

    /// <summary>
    /// A rocket: hit or tapped, it clears its row (horizontal) or column (vertical), reaching each
    /// cell 0.05 s per cell later.
    /// </summary>
    public class MissleLogic : PlayObjectBaseLogic
    {
        public override bool GetCanBeTouched() { return true; }
        public override bool GetIsFallDown() { return true; }
        public override bool GetIsBoost() { return true; }

        public override List<Tile> GetHitableTiles()
        {
            if (disabled)
                return new List<Tile>();
            return MainType == PlayObjectType.MISSLE_HORIZONTAL ? Board.instance.GetRowY(CurrentTile.GetY()) : Board.instance.GetRowX(CurrentTile.GetX());
        }

        public override float GetUIHitDelay(Tile tile, List<Tile> hitableTiles)
        {
            return (Mathf.Abs(tile.GetX() - CurrentTile.GetX()) + Mathf.Abs(tile.GetY() - CurrentTile.GetY())) * 0.05f;
        }

        public override void OnHit(HitTreeData data, CounterByReferance counter)
        {
            if (!disabled && ui != null)
            {
                GameObject prefab = MainType == PlayObjectType.MISSLE_HORIZONTAL ? ReferanceHandler.instance.HorizontalRocketEffect : ReferanceHandler.instance.VerticalRocketEffect;
                GameObject effect = Object.Instantiate(prefab, CurrentTile.transform.position, prefab.transform.rotation);
                effect.SetActive(true);
                Object.Destroy(effect, 1f);
                Audio.instance.playSound("ObviNor-Rocket", 0.05f);
            }
            DestroySelf();
        }
    }

    /// <summary>
    /// A bomb: hit or tapped, it clears the 3x3 cells around it.
    /// </summary>
    public class BombLogic : PlayObjectBaseLogic
    {
        public override bool GetCanBeTouched() { return true; }
        public override bool GetIsFallDown() { return true; }
        public override bool GetIsBoost() { return true; }

        public override List<Tile> GetHitableTiles()
        {
            if (disabled)
                return new List<Tile>();
            return Board.instance.GetAroundTiles(CurrentTile, 1);
        }

        public override float GetUIHitDelay(Tile tile, List<Tile> hitableTiles)
        {
            return 0.05f;
        }

        public override void OnHit(HitTreeData data, CounterByReferance counter)
        {
            if (!disabled && ui != null)
                Audio.instance.playSound("ObviNor-Bomb", 0.05f);
            DestroySelf();
        }
    }

    /// <summary>
    /// A colour destroy: hit or tapped, it strikes every cube of its colour (and the boosts a combo
    /// flagged for it) with a beam, each hit landing as its beam arrives.
    /// </summary>
    public class ColorDestroyLogic : PlayObjectBaseLogic
    {
        public override bool GetCanBeTouched() { return true; }
        public override bool GetIsFallDown() { return true; }
        public override bool GetIsBoost() { return true; }

        public override List<Tile> GetHitableTiles()
        {
            if (disabled)
                return new List<Tile>();
            return Board.instance.GetTilesOfColor(SubType, this);
        }

        public override float GetUIHitDelay(Tile tile, List<Tile> hitableTiles)
        {
            return Vector3.Distance(CurrentTile.GetPosition(), tile.GetPosition()) * ColorDestroyEffect.speed;
        }

        public override void OnHit(HitTreeData data, CounterByReferance counter)
        {
            if (!disabled && ui != null)
            {
                float largestDistance = 0;
                for (int i = 0; i < data.childrens.Count; i++)
                    largestDistance = Mathf.Max(largestDistance, Vector3.Distance(CurrentTile.transform.position, data.childrens[i].hitData.tile.transform.position));
                for (int i = 0; i < data.childrens.Count; i++)
                {
                    // Only cells whose hit still comes from this piece get a beam.
                    Tile target = data.childrens[i].hitData.tile;
                    if (target.pendingHitData != data.childrens[i])
                        continue;
                    GameObject beam = ReferanceHandler.Get(ReferanceHandler.instance.Lightning);
                    beam.SetActive(true);
                    beam.GetComponent<ColorDestroyEffect>().RunEffect(CurrentTile, target, 1, largestDistance, 0, 0, false);
                }
            }
            DestroySelf();
        }
    }
}
