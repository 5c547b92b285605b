using System.Collections.Generic;
using UnityEngine;

namespace MatchThreeTwo
{
    /// <summary>A coloured cube: falls, can be swapped, lines up in shapes, and its hit reaches the blockers beside it.</summary>
    public class NormalCubeLogic : PlayObjectBaseLogic
    {
        public override bool GetIsFallDown() => true;
        public override bool GetCanBeTouched() => true;
        public override bool CanBeUsedForShapesMatch() => true;
        public override bool GetCanBeHitByNeighbor() => false;
        public override bool GetCanHitNeighbor() => true;
    }

    /// <summary>Treated as a cube everywhere the code asks (matches, hints, shuffles).</summary>
    public class ChangeColorCubeLogic : NormalCubeLogic { }

    /// <summary>Clears its whole row (horizontal) or column (vertical), nearest tiles first.</summary>
    public class MissleLogic : NormalCubeLogic
    {
        public override bool GetIsBoost() => true;

        public override List<Tile> GetHitableTiles()
        {
            if (destroyed)
                return base.GetHitableTiles();
            return MainType == PlayObjectType.MISSLE_HORIZONTAL ? Board.instance.GetRowY(CurrentTile.GetY(), 0) : Board.instance.GetRowX(CurrentTile.GetX(), 0);
        }

        public override float GetUIHitDelay(Tile tile, List<Tile> hitableTiles)
        {
            return Vector2.Distance(new Vector2(tile.GetX(), tile.GetY()), new Vector2(CurrentTile.GetX(), CurrentTile.GetY())) * 0.05f;
        }

        public override void OnHit(HitTreeData data, CounterByReferance counter, bool ignoreCreation)
        {
            if (!destroyed && ui != null)
            {
                GameObject prefab = MainType == PlayObjectType.MISSLE_HORIZONTAL ? ReferanceHandler.instance.HorizontalRocketEffect : ReferanceHandler.instance.VerticalRocketEffect;
                Object.Instantiate(prefab, CurrentTile.GetPosition(), prefab.transform.rotation).SetActive(true);
                Audio.instance.playSound("ObviNor-Rocket", 0.05f);
            }
            base.OnHit(data, counter, ignoreCreation);
        }
    }

    /// <summary>Clears the square of tiles around it.</summary>
    public class BombLogic : NormalCubeLogic
    {
        public override bool GetIsBoost() => true;
        public override List<Tile> GetHitableTiles() => destroyed ? base.GetHitableTiles() : Board.instance.GetAroundTiles(CurrentTile, 1);
        public override float GetUIHitDelay(Tile tile, List<Tile> hitableTiles) => 0.1f;

        public override void OnHit(HitTreeData data, CounterByReferance counter, bool ignoreCreation)
        {
            if (!destroyed && ui != null)
            {
                GameObject effect = ReferanceHandler.Get(ReferanceHandler.instance.BombExplodeParticle);
                effect.transform.position = CurrentTile.GetPosition();
                effect.SetActive(true);
                Audio.instance.playSound("ObviNor-Bomb", 0.05f);
            }
            base.OnHit(data, counter, ignoreCreation);
        }
    }

    /// <summary>
    /// Goes off when swapped with any piece and clears every piece of that piece's colour
    /// (HitSubType); caught in a line of its own colour it clears its own colour. Its hits do not
    /// reach the blockers beside them (Tile.ActHitTilesData).
    /// </summary>
    public class ColorSwitchLogic : NormalCubeLogic
    {
        public override bool GetIsBoost() => true;
        public override bool GetIsOneTileSwitchBoost() => true;

        public override List<Tile> GetHitableTiles()
        {
            if (destroyed)
                return base.GetHitableTiles();
            return Board.instance.GetTilesOfColor(HitSubType != PlayObjectColor.NON ? HitSubType : SubType, this);
        }

        public override float GetUIHitDelay(Tile tile, List<Tile> hitableTiles)
        {
            return 0.2f + Vector2.Distance(new Vector2(tile.GetX(), tile.GetY()), new Vector2(CurrentTile.GetX(), CurrentTile.GetY())) * 0.03f;
        }
    }

    /// <summary>
    /// Colourless; goes off when swapped and strikes every piece of the partner's colour (a random
    /// colour on the board when set off by another hit) with a lightning beam each.
    /// </summary>
    public class ColorDestroyLogic : NormalCubeLogic
    {
        public override bool GetIsBoost() => true;
        public override bool GetIsOneTileSwitchBoost() => true;
        public override bool CanBeUsedForShapesMatch() => false;

        public override List<Tile> GetHitableTiles()
        {
            if (destroyed)
                return base.GetHitableTiles();
            if (HitSubType == PlayObjectColor.NON)
                HitSubType = GameHandler.instance.GetRandomColorExsiting();
            return Board.instance.GetTilesOfColor(HitSubType, this);
        }

        /// <summary>Every beam ends together, after the longest one has run.</summary>
        public override float GetUIHitDelay(Tile tile, List<Tile> hitableTiles)
        {
            float largest = 0;
            for (int i = 0; i < hitableTiles.Count; i++)
                largest = Mathf.Max(largest, Vector3.Distance(CurrentTile.GetPosition(), hitableTiles[i].GetPosition()));
            return largest * ColorDestroyEffect.speed;
        }

        public override void PreOnHit(HitTreeData data, CounterByReferance counter)
        {
            if (destroyed || ui == null)
                return;
            float largest = 0;
            for (int i = 0; i < data.childrens.Count; i++)
                largest = Mathf.Max(largest, Vector3.Distance(CurrentTile.GetPosition(), data.childrens[i].hitData.tile.GetPosition()));
            for (int i = 0; i < data.childrens.Count; i++)
            {
                GameObject beam = ReferanceHandler.Get(ReferanceHandler.instance.Lightning);
                beam.SetActive(true);
                beam.GetComponent<ColorDestroyEffect>().RunEffect(CurrentTile, data.childrens[i].hitData.tile, 1, largest, 0, 0, false);
            }
        }
    }
}
