using System.Collections.Generic;

namespace ObviNorTwo
{
    /// <summary>
    /// A piece that stays on its cell (and keeps what is above it from falling past) until a
    /// neighbouring group breaks or a boost hits it.
    /// </summary>
    public class ObstacleLogic : PlayObjectBaseLogic
    {
        public override bool GetCanBeHitByNeighbor() { return true; }
    }

    /// <summary>
    /// An obstacle of one colour: only the break of a cube of that colour next to it, a direct hit or
    /// a boost breaks it.
    /// </summary>
    public class ColorObstacleLogic : ObstacleLogic
    {
        public override bool GetCanBeHit(HitTreeData data)
        {
            return data.IsFromBoost() || (data.hitData.playObject != null && data.hitData.playObject.SubType == SubType);
        }
    }

    /// <summary>
    /// A cover over the cell's piece (front layer): it takes the cell's hits first, and while it is
    /// there the piece under it can be neither tapped nor fall.
    /// </summary>
    public class FrontLogic : PlayObjectBaseLogic
    {
        public override bool GetIsMain() { return false; }
        public override int GetDestroyPriority() { return 2; }
        public override bool GetIsBlockTileTouch() { return true; }
        public override bool GetIsBlockFallDown() { return true; }
        public override bool GetCanBeHitByNeighbor() { return true; }
    }

    /// <summary>
    /// A piece that falls with the cubes and is broken only by a boost; it is collected at the end
    /// of a move that leaves it on a bottom spot.
    /// </summary>
    public class FallingLogic : PlayObjectBaseLogic
    {
        public override bool GetIsFallDown() { return true; }
        public override CanBeHitTypes GetCanBeHitType() { return CanBeHitTypes.BOOST; }

        public override void OnCreate()
        {
            GameHandler.instance.OnMoveFinishEvent += delegate
            {
                if (!destroyed && CurrentTile.IsBottomSpot)
                    DestroySelfDisableEffect();
            };
        }
    }

    // Covers. A jail or chains holds a cube in a group without letting the group spread past it
    // (Tile.IsJail); it breaks only when the group or a boost hits its cell.
    public class FrontIceLogic : FrontLogic { }
    public class BubbleLogic : FrontLogic { }
    public class JailLogic : FrontLogic { public override bool GetCanBeHitByNeighbor() { return false; } }
    public class ChainsLogic : FrontLogic { public override bool GetCanBeHitByNeighbor() { return false; } }

    // Cubes with more to them: a rocket cube clears its row and a bomb cube the 3x3 around it when
    // it breaks; a colour-changing cube takes the next colour after every move.
    public class CubeMissleLogic : NormalCubeLogic
    {
        public override List<Tile> GetHitableTiles() { return Board.instance.GetRowY(CurrentTile.GetY()); }
        public override float GetUIHitDelay(Tile tile, List<Tile> hitableTiles) { return System.Math.Abs(tile.GetX() - CurrentTile.GetX()) * 0.05f; }
    }

    public class CubeBombLogic : NormalCubeLogic
    {
        public override List<Tile> GetHitableTiles() { return Board.instance.GetAroundTiles(CurrentTile, 1); }
        public override float GetUIHitDelay(Tile tile, List<Tile> hitableTiles) { return 0.05f; }
    }

    public class ChangeColorCubeLogic : NormalCubeLogic
    {
        public override void OnCreate()
        {
            GameHandler.instance.OnMoveFinishEvent += delegate
            {
                if (destroyed)
                    return;
                SubType = (PlayObjectColor)((int)SubType % GameHandler.instance.MaxColor + 1);
                if (ui != null)
                    ui.Refresh();
            };
        }
    }

    // Coloured obstacles (the 1001+ families).
    public class LegoColorLogic : ColorObstacleLogic { }
    public class JarColorLogic : ColorObstacleLogic { }
    public class ToasterColorLogic : ColorObstacleLogic { }
    public class CrystalBallLogic : ColorObstacleLogic { }
    public class ColorBoxLogic : ColorObstacleLogic { }
    public class RocketshipLogic : ColorObstacleLogic { }
    public class BallonsLogic : ColorObstacleLogic { public static bool staticEventManaged; }

    // Walls never take a tap (Tile.IsWall); a wall piece of 4 cells is a Wall2, any other a Wall3.
    public class Wall2Logic : ColorObstacleLogic { }
    public class Wall3Logic : ColorObstacleLogic { }
    public class LightWallLogic : ObstacleLogic { }

    // Pieces that fall to the bottom with the cubes.
    public class ToyLogic : FallingLogic { }
    public class BallLogic : FallingLogic { }
    public class DuckLogic : FallingLogic { }
    public class ChickEggLogic : FallingLogic { }
    public class ChocolateEggLogic : FallingLogic { }
    public class KiwiLogic : FallingLogic { }

    // Obstacles, the bosses and machines among them (the bosses cover several cells).
    public class BoxLogic : ObstacleLogic { }
    public class LegoWhiteLogic : ObstacleLogic { }
    public class SpreadingLogic : ObstacleLogic { }
    public class JarAllColorLogic : ObstacleLogic { }
    public class ToasterAllColorsLogic : ObstacleLogic { }
    public class BossBottlesColorLogic : ObstacleLogic { }
    public class BossCansLogic : ObstacleLogic { }
    public class BossBowlingLogic : ObstacleLogic { }
    public class BossCharacterALogic : ObstacleLogic { }
    public class BossCharacterBLogic : ObstacleLogic { }
    public class BossRingsLogic : ObstacleLogic { }
    public class BubblesMachineLogic : ObstacleLogic { public static bool staticEventManaged; }
    public class IceMachineLogic : ObstacleLogic { }
    public class BallMachineLogic : ObstacleLogic { }
    public class ToyMachineLogic : ObstacleLogic { }
    public class ChocolateEggMachineLogic : ObstacleLogic { }
    public class BallonsMachineLogic : ObstacleLogic { public static bool staticEventManaged; }
    public class DiamondVaultLogic : ObstacleLogic { }
    public class MoneyVaultLogic : ObstacleLogic { }
    public class BirdClockHouseLogic : ObstacleLogic { }
    public class BirdHeartHouseLogic : ObstacleLogic { }
    public class SoapALogic : ObstacleLogic { public static bool staticEventManaged; }
    public class SoapBLogic : ObstacleLogic { public static bool staticEventManaged; }
    public class RabitHatLogic : ObstacleLogic { }
    public class BoostCrateLogic : ObstacleLogic { }
    public class BombCrateLogic : ObstacleLogic { }
    public class PenguineIceLogic : ObstacleLogic { }
    public class MovingPigLogic : ObstacleLogic { public static bool staticEventManaged; }
    public class ShavshevetLogic : ObstacleLogic { }
    public class HelicopterLogic : ObstacleLogic { public static bool staticEventManaged; }
    public class SpaceshipLogic : ObstacleLogic { public static bool staticEventManaged; }
    public class ColorBottleLogic : ObstacleLogic { }
    public class PinkCandyLogic : ObstacleLogic { }
    public class ClamLogic : ObstacleLogic { }
    public class OrangeJarLogic : ObstacleLogic { }
    public class MoleLogic : ObstacleLogic { }
    public class JellyLogic : ObstacleLogic { }
    public class LightbulbLogic : ObstacleLogic { }
    public class SquideLogic : ObstacleLogic { }
    public class JarLineBoxesLogic : ObstacleLogic { }
}
