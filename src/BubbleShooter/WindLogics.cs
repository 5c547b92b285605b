using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// A fan (main piece) blows along the path of wind cells that starts beside it: once the grid
    /// is built it links each wind cell to the next one away from the fan.
    /// </summary>
    public class WindFanLogic : BallBaseLogic
    {
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.WIND_FAN).GetComponent<BallBaseUI>(); }

        public override void AfterGridCreated()
        {
            base.AfterGridCreated();
            List<Tile> passed = new List<Tile>() { CurrentTile };
            WindFanWindLogic wind = NextOnPath(CurrentTile, passed);
            while (wind != null)
            {
                passed.Add(wind.CurrentTile);
                wind.NextWind = NextOnPath(wind.CurrentTile, passed);
                wind = wind.NextWind;
            }
        }

        static WindFanWindLogic NextOnPath(Tile from, List<Tile> passed)
        {
            foreach (Tile tile in from.Neighbors)
                if (!passed.Contains(tile) && tile.BallsInTile.Find(b => b is WindFanWindLogic) is WindFanWindLogic wind)
                    return wind;
            return null;
        }
    }

    /// <summary>
    /// A wind cell (front piece): InputHandler turns the shot toward NextWind while the cell holds
    /// no main ball; the last cell keeps the shot's direction. It takes no room and stays.
    /// </summary>
    public class WindFanWindLogic : BallBaseLogic
    {
        public WindFanWindLogic NextWind;

        // Any direction but NON makes InputHandler steer the path here.
        public override ChangeDirectionType GetChangeDirection() { return ChangeDirectionType.UP; }
        public override bool GetIsMain() { return false; }
        public override bool UsedForEmptyForFall() { return false; }
        public override CanBeHitTypes GetCanBeHitType() { return CanBeHitTypes.NON; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.WIND_FAN_WIND).GetComponent<BallBaseUI>(); }
    }
}
