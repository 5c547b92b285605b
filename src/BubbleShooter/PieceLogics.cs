using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// A shot ball that lands beside a spike bursts (a toggling spike too).
    /// </summary>
    public class SpikeLogic : BallBaseLogic
    {
        public override bool GetExplodeBubbleOnHit() { return true; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.SPIKE).GetComponent<BallBaseUI>(); }
    }
    public class SpikeToggleLogic : SpikeLogic
    {
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.SPIKE_TOGGLE).GetComponent<BallBaseUI>(); }
    }

    /// <summary>
    /// Ice and wood break when a ball beside them breaks; a chain-reaction piece also breaks the ones beside it.
    /// </summary>
    public class IceLogic : BallBaseLogic
    {
        public override bool GetCanBeHitByNeighbor() { return true; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.ICE_BUBBLE).GetComponent<BallBaseUI>(); }
    }
    public class WoodLogic : BallBaseLogic
    {
        public override bool GetCanBeHitByNeighbor() { return true; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.WOOD_BUBBLE).GetComponent<BallBaseUI>(); }
    }
    public class ChainReactionLogic : BallBaseLogic
    {
        public override bool GetCanBeHitByNeighbor() { return true; }
        public override bool GetCanHitNeighbor() { return true; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.CHAIN_REACTION).GetComponent<BallBaseUI>(); }
    }

    /// <summary>
    /// The shot flies through a cloud and breaks it on the way.
    /// </summary>
    public class CloudLogic : BallBaseLogic
    {
        public override bool GetIsPassThrough() { return true; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.CLOUD).GetComponent<BallBaseUI>(); }
    }

    /// <summary>
    /// Main pieces that keep the base behaviour: they take room, hold the balls hanging from them and
    /// break when hit. A shot ball may land in a foam cell (Tile pushes the foam out).
    /// </summary>
    public class FoamLogic : BallBaseLogic
    {
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.FOAM).GetComponent<BallBaseUI>(); }
    }
    public class EarthLogic : BallBaseLogic
    {
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.EARTH).GetComponent<BallBaseUI>(); }
    }
    public class DeathLogic : BallBaseLogic
    {
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.DEATH).GetComponent<BallBaseUI>(); }
    }
    public class GlassLogic : BallBaseLogic
    {
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.GLASS).GetComponent<BallBaseUI>(); }
    }
    public class BrickLogic : BallBaseLogic
    {
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.STICK_BRICKS).GetComponent<BallBaseUI>(); }
    }
    public class SpinnerBigCenterLogic : BallBaseLogic
    {
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.SPINNER_BIG_CENTER).GetComponent<BallBaseUI>(); }
    }
    public class IceMachineLogic : BallBaseLogic
    {
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.ICE_MACHINE).GetComponent<BallBaseUI>(); }
    }
    public class SpaceshipLogic : BallBaseLogic
    {
        // Reset by GameGrid at each level, as BatLogic's is.
        public static bool staticEventManaged = false;
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.SPACESHIP).GetComponent<BallBaseUI>(); }
    }
    public class EarthBombLogic : BallBaseLogic
    {
        // Reset by GameGrid at each level, as BatLogic's is.
        public static bool staticEventManaged = false;
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.EARTH_BOMB).GetComponent<BallBaseUI>(); }
    }
    public class JellyLogic : BallBaseLogic
    {
        // Reset by GameGrid at each level, as BatLogic's is.
        public static bool staticEventManaged = false;
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.JELLY).GetComponent<BallBaseUI>(); }
    }

    /// <summary>
    /// Front pieces sit on a ball, which stays the tile's main ball; they break and fall with it. A
    /// rescue ("chicken", the usual goal) sits on a normal bubble; a chain-lock is a lock (colour
    /// NON) or a chain (colour A).
    /// </summary>
    public class ChangeColorLogic : BallBaseLogic
    {
        public override bool GetIsMain() { return false; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.CHANGE_COLOR).GetComponent<BallBaseUI>(); }
    }
    public class ChainAndLockLogic : BallBaseLogic
    {
        public override bool GetIsMain() { return false; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.CHAIN_LOCK).GetComponent<BallBaseUI>(); }
    }
    public class ToggleLogic : BallBaseLogic
    {
        public override bool GetIsMain() { return false; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.TOGGLE_FRONT).GetComponent<BallBaseUI>(); }
    }
    public class GhostLogic : BallBaseLogic
    {
        public override bool GetIsMain() { return false; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.GHOST_FRONT).GetComponent<BallBaseUI>(); }
    }
    public class IceFrontLogic : BallBaseLogic
    {
        public override bool GetIsMain() { return false; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.ICE_FRONT).GetComponent<BallBaseUI>(); }
    }
    public class RescueLogic : BallBaseLogic
    {
        public override bool GetIsMain() { return false; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.RESCUE).GetComponent<BallBaseUI>(); }
    }

    /// <summary>
    /// Spinner and belt parts lie under the balls: they take no room, cannot be hit and stay when
    /// their ball breaks or falls.
    /// </summary>
    public class SpinnerSmallLogic : BallBaseLogic
    {
        public override bool GetIsMain() { return false; }
        public override bool UsedForEmptyForFall() { return false; }
        public override CanBeHitTypes GetCanBeHitType() { return CanBeHitTypes.NON; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.SPINNER_SMALL).GetComponent<BallBaseUI>(); }
    }
    public class SpinnerBigEdgeLogic : BallBaseLogic
    {
        public override bool GetIsMain() { return false; }
        public override bool UsedForEmptyForFall() { return false; }
        public override CanBeHitTypes GetCanBeHitType() { return CanBeHitTypes.NON; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.SPINNER_BIG_EDGE).GetComponent<BallBaseUI>(); }
    }
    public class ConveyorBeltLogic : BallBaseLogic
    {
        public override bool GetIsMain() { return false; }
        public override bool UsedForEmptyForFall() { return false; }
        public override CanBeHitTypes GetCanBeHitType() { return CanBeHitTypes.NON; }
        public override BallBaseUI CreatePlayObjectUI() { return Object.Instantiate(PrefabReferance.instance.CONVEYOR_BELT).GetComponent<BallBaseUI>(); }
    }
}
