using UnityEngine;

namespace MatchThreeTwo
{
    // The blockers and goal pieces Board's factory creates. Each keeps the base's plain blocker
    // (sits on its tile, hit by a match beside it or by a special, one life) and changes only what
    // its name says; the per-move doings of the machines and movers are not in this code.

    /// <summary>A layer over a cube: the cube can't be moved or fall, and a hit breaks the layer first.</summary>
    public class FrontIceLogic : PlayObjectBaseLogic
    {
        public override bool GetIsMain() => false;
        public override bool GetIsBlockTileTouch() => true;
        public override bool GetIsBlockFallDown() => true;
        public override int GetDestroyPriority() => 1;
    }
    /// <summary>Holds the cube inside; only a match with that cube or a special breaks it.</summary>
    public class JailLogic : FrontIceLogic { public override bool GetCanBeHitByNeighbor() => false; }
    public class ChainsLogic : JailLogic { }
    public class BubbleLogic : FrontIceLogic { }

    /// <summary>A background tile under the pieces; breaks with the piece cleared above it.</summary>
    public class JellyLogic : PlayObjectBaseLogic
    {
        public override bool GetIsMain() => false;
        public override bool GetCanBeHitByNeighbor() => false;
    }
    public class RailsLogic : JellyLogic
    {
        public static bool staticEventManaged;
        public override CanBeHitTypes GetCanBeHitType() => CanBeHitTypes.NON;
    }

    /// <summary>A crate that falls like a cube.</summary>
    public class BoxLogic : PlayObjectBaseLogic { public override bool GetIsFallDown() => true; }

    /// <summary>A blocker of one colour: only matches and specials of that colour break it.</summary>
    public class LegoColorLogic : PlayObjectBaseLogic { public override CanBeHitTypes GetCanBeHitType() => CanBeHitTypes.SAME_COLOR; }
    public class LegoWhiteLogic : PlayObjectBaseLogic { public LegoWhiteLogic() { objectLives = 2; } }
    public class JarColorLogic : LegoColorLogic { public JarColorLogic() { objectLives = 3; } }
    public class JarAllColorLogic : PlayObjectBaseLogic { public JarAllColorLogic() { objectLives = 3; } }
    public class CubeMissleLogic : LegoColorLogic { }
    public class CubeBombLogic : LegoColorLogic { }
    public class ToasterColorLogic : LegoColorLogic { public ToasterColorLogic() { objectLives = 3; } }
    public class ToasterAllColorsLogic : PlayObjectBaseLogic { public ToasterAllColorsLogic() { objectLives = 3; } }
    public class CrystalBallLogic : LegoColorLogic { }
    public class ColorBoxLogic : LegoColorLogic { }
    public class BallonsLogic : LegoColorLogic { public static bool staticEventManaged; }
    public class ColorBottleLogic : LegoColorLogic { }

    /// <summary>Slime that may spread to free tiles: the lowest spread priority.</summary>
    public class SpreadingLogic : PlayObjectBaseLogic { public override int GetSpreadPriority() => 0; }

    /// <summary>A toy falls with the cubes, can't be hit, and is collected when it lands on the bottom row.</summary>
    public class ToyLogic : PlayObjectBaseLogic
    {
        public override bool GetIsFallDown() => true;
        public override CanBeHitTypes GetCanBeHitType() => CanBeHitTypes.NON;
        public override bool GetCanBeHitByNeighbor() => false;

        public override void OnMoveDownFinish()
        {
            if (!destroyed && CurrentTile.IsBottomSpot)
                DestroySelfDisableEffect(true);
        }
    }
    public class BallLogic : ToyLogic { }
    public class DuckLogic : ToyLogic { }
    public class ChickEggLogic : ToyLogic { }
    public class ChocolateEggLogic : ToyLogic { }

    /// <summary>The machines make pieces; they themselves can't be broken.</summary>
    public class ToyMachineLogic : PlayObjectBaseLogic { public override CanBeHitTypes GetCanBeHitType() => CanBeHitTypes.NON; }
    public class BubblesMachineLogic : ToyMachineLogic { public static bool staticEventManaged; }
    public class IceMachineLogic : ToyMachineLogic { }
    public class BallMachineLogic : ToyMachineLogic { }
    public class ChocolateEggMachineLogic : ToyMachineLogic { }
    public class BallonsMachineLogic : ToyMachineLogic { public static bool staticEventManaged; }

    /// <summary>Strong blockers that take several hits.</summary>
    public class DiamondVaultLogic : PlayObjectBaseLogic { public DiamondVaultLogic() { objectLives = 3; } }
    public class MoneyVaultLogic : DiamondVaultLogic { }
    public class BoostCrateLogic : DiamondVaultLogic { }
    public class BombCrateLogic : DiamondVaultLogic { }

    /// <summary>Bosses and other pieces that cover several tiles; each takes ten hits.</summary>
    public class BossCharacterALogic : PlayObjectBaseLogic { public BossCharacterALogic() { objectLives = 10; } }
    public class BossCharacterBLogic : BossCharacterALogic { }
    public class BossBottlesColorLogic : BossCharacterALogic { }
    public class BossCansLogic : BossCharacterALogic { }
    public class BossBowlingLogic : BossCharacterALogic { }
    public class BossRingsLogic : BossCharacterALogic { }
    public class RocketshipLogic : BossCharacterALogic { }
    public class JarLineBoxesLogic : BossCharacterALogic { }
    public class LightWallLogic : BossCharacterALogic { }

    /// <summary>Single-tile characters and houses; one hit each.</summary>
    public class BirdClockHouseLogic : PlayObjectBaseLogic { }
    public class BirdHeartHouseLogic : PlayObjectBaseLogic { }
    public class SoapALogic : PlayObjectBaseLogic { public static bool staticEventManaged; }
    public class SoapBLogic : PlayObjectBaseLogic { public static bool staticEventManaged; }
    public class RabitHatLogic : PlayObjectBaseLogic { }
    public class PenguineIceLogic : PlayObjectBaseLogic { }
    public class MovingPigLogic : PlayObjectBaseLogic { public static bool staticEventManaged; }
    public class ShavshevetLogic : PlayObjectBaseLogic { }
    public class HelicopterLogic : PlayObjectBaseLogic { public static bool staticEventManaged; }
    public class SpaceshipLogic : PlayObjectBaseLogic { public static bool staticEventManaged; }
    public class PinkCandyLogic : PlayObjectBaseLogic { }
    public class ClamLogic : PlayObjectBaseLogic { }
    public class OrangeJarLogic : PlayObjectBaseLogic { }
    public class KiwiLogic : PlayObjectBaseLogic { }
    public class MoleLogic : PlayObjectBaseLogic { }
    public class LightbulbLogic : PlayObjectBaseLogic { }
    public class SquideLogic : PlayObjectBaseLogic { }

    /// <summary>
    /// The dynamite wall over 3x2 tiles: hits pass it by; each cube of its colour destroyed on the
    /// board takes one of its lives (one per tile it covers), flying into its counter, and at zero
    /// it blows up.
    /// </summary>
    public class Wall3Logic : PlayObjectBaseLogic
    {
        public override CanBeHitTypes GetCanBeHitType() => CanBeHitTypes.NON;
        public override bool GetCanBeHitByNeighbor() => false;
        public override bool GetIsBlockFallDown() => true;

        public override void OnCreate()
        {
            objectLives = customID;
            GameHandler.instance.OnPlayobjectDestroyedEvents.Add(new PlayobjectDestroyedEvent(5, Collect));
            base.OnCreate();
        }

        public override PlayObjectBaseUI CreatePlayObjectUI()
        {
            PlayObjectBaseUI view = base.CreatePlayObjectUI();
            if (view is Wall3UI)
                ((Wall3UI)view).UpdateCount(objectLives);
            return view;
        }

        void Collect(PlayObjectBaseLogic playObject)
        {
            if (destroyed || playObject.MainType != PlayObjectType.NORMAL_CUBE || playObject.SubType != SubType || playObject.CurrentTile == null)
                return;
            objectLives--;
            if (ui is Wall3UI)
                ((Wall3UI)ui).OnPlayobjectDestroyed(playObject, objectLives);
            if (objectLives > 0)
                return;
            if (ui != null)
                ui.OnHitEvent(null, new CounterByReferance());
            DestroySelfDisableEffect(true);
        }
    }
    /// <summary>The short 2x2 piece of a wall.</summary>
    public class Wall2Logic : Wall3Logic { }
}
