/*
 * Describes a bomb: a boost that any shot can hit and that hits every type. It explodes on hit,
 * and its hit area is two rings of tiles around it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    public class BombLogic : BallBaseLogic
    {
        public override CanBeHitTypes GetCanBeHitType()
        {
            return CanBeHitTypes.ALL;
        }
        public override bool GetCanHitNeighbor()
        {
            return true;
        }
        public override bool GetIsBoost()
        {
            return true;
        }
        public override bool GetIsHitAll()
        {
            return true;
        }
        public override bool GetExplodeOnHit()
        {
            return true;
        }
        /// <summary>
        /// Gathers neighbors and neighbors of neighbors without duplicates. The bomb's own tile is
        /// reached again through any neighbor, so it is removed at the end.
        /// </summary>
        public override List<Tile> GetHitableTiles()
        {
            List<Tile> hitableTiles = new List<Tile>();
            for (int a = 0; a < CurrentTile.Neighbors.Count; a++)
            {
                Tile neighbor = CurrentTile.Neighbors[a];
                if (hitableTiles.Contains(neighbor) == false)
                {
                    hitableTiles.Add(neighbor);
                }
                for (int b = 0; b < neighbor.Neighbors.Count; b++)
                {
                    Tile secondNeighbor = neighbor.Neighbors[b];
                    if (hitableTiles.Contains(secondNeighbor) == false)
                    {
                        hitableTiles.Add(secondNeighbor);
                    }
                }
            }
            if (hitableTiles.Contains(CurrentTile))
            {
                hitableTiles.Remove(CurrentTile);
            }
            return hitableTiles;
        }
        public override BallBaseUI CreatePlayObjectUI()
        {
            return UnityEngine.Object.Instantiate(PrefabReferance.instance.BOMB).GetComponent<BallBaseUI>();
        }
    }
}
