using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObviNorTwo
{
    /// <summary>
    /// The logic of one piece on the board; its look is a PlayObjectBaseUI. The defaults describe a
    /// piece that stays where it is, cannot be tapped and breaks on any direct hit; the piece
    /// classes override what differs. Type ids are the level files' M and S numbers.
    /// </summary>
    public class PlayObjectBaseLogic
    {
        public enum PlayObjectType
        {
            NON = 0, NORMAL_CUBE = 1, MISSLE_HORIZONTAL = 2, MISSLE_VERTICAL = 3, BOMB = 4, COLOR_DESTROY = 5,
            NONE_REGULAR = 6, EMPTY_TILE = 7,
            LEGO_COLOR_A = 1001, LEGO_COLOR_B, LEGO_COLOR_C, LEGO_COLOR_D, LEGO_COLOR_E, LEGO_COLOR_F, LEGO_WHITE,
            JAR_COLOR_A = 1008, JAR_COLOR_B, JAR_COLOR_C, JAR_COLOR_D, JAR_COLOR_E, JAR_COLOR_F, JAR_ALL_COLOR,
            ROCKET_CUBE_COLOR_A = 1015, ROCKET_CUBE_COLOR_B, ROCKET_CUBE_COLOR_C, ROCKET_CUBE_COLOR_D, ROCKET_CUBE_COLOR_E, ROCKET_CUBE_COLOR_F,
            BOMB_CUBE_COLOR_A = 1021, BOMB_CUBE_COLOR_B, BOMB_CUBE_COLOR_C, BOMB_CUBE_COLOR_D, BOMB_CUBE_COLOR_E, BOMB_CUBE_COLOR_F,
            BUBBLE = 1027, BOX, FRONT_ICE, JAIL, CHAINS, SPREADING, TOY, CUBE_CHANGE_COLOR,
            TOASTER_COLOR_A = 1035, TOASTER_COLOR_B, TOASTER_COLOR_C, TOASTER_COLOR_D, TOASTER_ALL_COLORS,
            BOSS_BOTTLE_COLOR = 1040, CANS, BOWLING, BOSS_CHARACTAER_A,
            CRYSTAL_BALL_A = 1044, CRYSTAL_BALL_B, CRYSTAL_BALL_C, CRYSTAL_BALL_D, CRYSTAL_BALL_E,
            BOSS_CHARACTAER_B = 1049, BUBBLE_MACHINE, ICE_MACHINE, DIAMOND_VALUT, BIRD_CLOCK_HOUSE, BIRD_HEART_HOUSE, SOAP_A, SOAP_B,
            RABIT_HAT, BOOST_CRATE, PENGUINE_ICE, MOVING_PIG, TOY_MACHINE, CHICK_EGG, MONEY_VAULT, BALL, BALL_MACHINE, DUCK,
            BALLOON_A = 1067, BALLOON_B, BALLOON_C, BALLOON_D, BALLOON_E, BALLOON_MACHINE, CHOCOLATE_EGG,
            COLOR_BOX_A = 1074, COLOR_BOX_B, COLOR_BOX_C, COLOR_BOX_D, COLOR_BOX_E, CHOCOLATE_EGG_MACHINE, BOMB_CRATE, SHAVSHEVET,
            ROCKETSHIP_A = 1082, ROCKETSHIP_B, ROCKETSHIP_C, ROCKETSHIP_D, ROCKETSHIP_E, HELICOPTER, SPACESHIP, COLOR_BOTTLE, PINK_CANDY,
            WALL_A = 1091, WALL_B, WALL_C, WALL_D, WALL_E,
            CLAM = 1096, ORANGE_JAR, KIWI, MOLE, JELLY, LIGHTBULB, COLOR_RINGS, SQUIDE, JAR_LINE_BOXS, LIGHT_WALL
        }

        public enum PlayObjectColor { NON, A, B, C, D, E, F }

        /// <summary>
        /// What may break a piece: any hit, only a boost's hit, or nothing.
        /// </summary>
        public enum CanBeHitTypes { ALL, BOOST, NON }

        /// <summary>
        /// A pass number for counting what one hit would reach; each piece is stamped with the pass
        /// it was counted in (Tile.GetIsProgressObjectiveCompletion).
        /// </summary>
        public static int FakeHitCount;
        public int MyFakeHitCount;

        public PlayObjectType MainType;
        public PlayObjectColor SubType;
        public Tile CurrentTile;
        // The cells of a piece that covers more than one.
        public List<Tile> Tiles;
        public int customID;
        public bool createdFromSaveState;
        // Set on the boosts a colour destroy combo makes, so that colour destroy sets them off.
        public PlayObjectBaseLogic flagForColorDestroy;
        public bool disableBreakEffect;
        // Set by a destroy listener that used the piece up; the rest of the listeners skip it.
        public bool fillConsumed;

        protected PlayObjectBaseUI ui;
        protected bool destroyed;
        // A boost taken into a combo: still on its cell, no longer fires.
        protected bool disabled;
        int hitLogicCount = -1;
        List<Tile> hitTiles = new List<Tile>();

        public void SetTypes(PlayObjectType mainType, PlayObjectColor subType)
        {
            MainType = mainType;
            SubType = subType;
        }

        public void SetTile(Tile tile)
        {
            if (CurrentTile != null)
                CurrentTile.OnPlayObjectExit(this);
            CurrentTile = tile;
            if (tile != null)
                tile.OnPlayObjectEnter(this);
        }

        /// <summary>
        /// A piece of several cells stands in all of them.
        /// </summary>
        public void SetTile(List<Tile> tiles)
        {
            if (tiles == null)
                return;
            Tiles = tiles;
            for (int i = 0; i < tiles.Count; i++)
                tiles[i].OnPlayObjectEnter(this);
        }

        public virtual void OnCreate()
        {
        }

        public PlayObjectBaseUI CreatePlayObjectUI()
        {
            ui = UnityEngine.Object.Instantiate(GraphicHelper.instance.PlayObjectPrefab, Board.instance.BoardParent).GetComponent<PlayObjectBaseUI>();
            return ui;
        }

        public PlayObjectBaseUI GetUI()
        {
            return ui;
        }

        /// <summary>
        /// The sprite's name: the type, then the colour if it has one.
        /// </summary>
        public virtual string GetSpriteName()
        {
            return SubType == PlayObjectColor.NON ? MainType.ToString() : MainType + "_" + SubType;
        }

        public virtual bool GetIsMain() { return true; }
        public virtual bool GetCanBeTouched() { return false; }
        public virtual bool GetIsBoost() { return false; }
        public virtual bool GetIsFallDown() { return false; }
        public virtual bool GetIsBlockFallDown() { return false; }
        public virtual bool GetIsBlockTileTouch() { return false; }
        public virtual bool GetCanHitNeighbor() { return false; }
        public virtual bool GetCanBeHitByNeighbor() { return false; }
        public virtual CanBeHitTypes GetCanBeHitType() { return CanBeHitTypes.ALL; }
        // Of the pieces on a cell, those with the highest priority take a hit first.
        public virtual int GetDestroyPriority() { return 1; }
        public int GetSpreadPriority() { return 1; }

        public virtual bool GetCanBeHit(HitTreeData data)
        {
            CanBeHitTypes type = GetCanBeHitType();
            return type == CanBeHitTypes.ALL || (type == CanBeHitTypes.BOOST && data.IsFromBoost());
        }

        /// <summary>
        /// The cells this piece hits in turn when it is hit (a boost's area); none by default.
        /// </summary>
        public virtual List<Tile> GetHitableTiles()
        {
            return new List<Tile>();
        }

        /// <summary>
        /// How long after this piece is hit its hit reaches tile, one of its hitable tiles.
        /// </summary>
        public virtual float GetUIHitDelay(Tile tile, List<Tile> hitableTiles)
        {
            return 0;
        }

        /// <summary>
        /// A piece is hit once per move on each of its cells.
        /// </summary>
        public bool GetLogicHitCountOnTile(Tile tile)
        {
            return hitLogicCount != GameHandler.LogicCount || !hitTiles.Contains(tile);
        }

        public void SetLogicHitCountOnTile(Tile tile)
        {
            if (hitLogicCount != GameHandler.LogicCount)
            {
                hitLogicCount = GameHandler.LogicCount;
                hitTiles.Clear();
            }
            hitTiles.Add(tile);
        }

        public void PreOnHit(HitTreeData data, CounterByReferance counter)
        {
        }

        public virtual void OnHit(HitTreeData data, CounterByReferance counter)
        {
            DestroySelf();
        }

        /// <summary>
        /// Breaks the piece: it leaves its cells, scores, is reported destroyed and its look breaks.
        /// </summary>
        public void DestroySelf()
        {
            if (destroyed)
                return;
            bool effect = !disableBreakEffect && !disabled;
            Vector3 position = CurrentTile.GetPosition();
            LeaveTiles();
            GameHandler.instance.OnScoreMade(position, 10, !effect);
            GameHandler.instance.OnPlayobjectDestroyed(this);
            if (ui != null)
                ui.Remove(effect);
        }

        /// <summary>
        /// Removes the piece without its break effect. A boost taken into a combo only hides: it
        /// stays on its cell, where the combo still finds it, and leaves when the combo's hit reaches
        /// it. Anything else leaves its cells at once; ignoreEvents skips the destroyed report
        /// (both flags are set when the board is built again).
        /// </summary>
        public void DestroySelfDisableEffect(bool ignoreEvents = false, bool instant = false)
        {
            if (destroyed)
                return;
            if (GetIsBoost() && !ignoreEvents && !instant)
            {
                disabled = true;
                return;
            }
            LeaveTiles();
            if (!ignoreEvents)
                GameHandler.instance.OnPlayobjectDestroyed(this);
            if (ui != null)
                ui.Remove(false);
        }

        void LeaveTiles()
        {
            destroyed = true;
            if (Tiles != null)
                for (int i = 0; i < Tiles.Count; i++)
                    Tiles[i].OnPlayObjectExit(this);
            if (CurrentTile != null)
                CurrentTile.OnPlayObjectExit(this);
        }

        public void OnCantClick(CounterByReferance counter)
        {
            if (ui != null)
                ui.Shake(counter);
        }

        public virtual void OnChangeCubeSign(int nearMatchColorsCount)
        {
        }

        public virtual void MoveToCenter(Vector3 center, CounterByReferance counter)
        {
        }

        public void OnBoostCombineEffect(bool isClickedTile)
        {
            if (ui != null)
                ui.CombineTo(BoostCombineEffect.instance.TileClicked.GetPosition());
        }

        public void OnShowCreationEffect(CounterByReferance counter)
        {
            if (ui != null)
                ui.PopIn(counter);
        }

        /// <summary>
        /// path holds the cells the piece passed, from where it started; a new piece starts above its
        /// creation spot, stacked by its place among the countInColumn pieces made in that column.
        /// </summary>
        public void OnMoveDownFinish(List<Vector2Int> path, int countInColumn, bool isNewCube, CounterByReferance counter)
        {
            if (ui != null)
                ui.FallTo(path, isNewCube ? countInColumn - path.Count : 0, counter);
        }
    }

    /// <summary>
    /// The old piece model; only its enums are still named by old code.
    /// </summary>
    public class PlayObject
    {
        public enum PlayObjectType { Non = 0, Normal = 1, Missle = 2, Bomb = 4, ColorDestroy = 5 }
        public enum PlayObjectColor { Non, A, B, C, D, E }
    }

    /// <summary>
    /// A piece type and colour, compared by value where it is a key.
    /// </summary>
    public class MainAndSub
    {
        public PlayObjectBaseLogic.PlayObjectType Main;
        public PlayObjectBaseLogic.PlayObjectColor Sub;
    }

    public class HitData
    {
        public Tile tile;
        public PlayObjectBaseLogic playObject;
    }

    /// <summary>
    /// The hits of one destroy pass: each node is a cell hit after its delay; its children are the
    /// cells that the pieces there hit in turn (a boost's area).
    /// </summary>
    public class HitTreeData
    {
        public HitTreeData parent;
        public HitData hitData;
        public List<HitTreeData> childrens = new List<HitTreeData>();
        float delay;

        public float GetDelay()
        {
            return delay;
        }

        /// <summary>
        /// With forceBoost (a combo of boosts) the listed cells count as hit by the boost on the
        /// first one.
        /// </summary>
        public static void CreateWithList(HitTreeData root, List<Tile> tiles, bool forceBoost)
        {
            if (forceBoost && tiles.Count > 0)
                root.hitData = new HitData { tile = tiles[0], playObject = tiles[0].GetMainObject() };
            for (int i = 0; i < tiles.Count; i++)
                root.Add(tiles[i], 0);
        }

        void Add(Tile tile, float atDelay)
        {
            HitTreeData child = new HitTreeData { parent = this, delay = atDelay, hitData = new HitData { tile = tile, playObject = tile.GetMainObject() } };
            childrens.Add(child);
            List<Tile> hitable = tile.GetHitableTiles(atDelay);
            for (int i = 0; i < hitable.Count; i++)
                if (!child.IsOnPath(hitable[i]))
                    child.Add(hitable[i], atDelay + tile.GetUIHitDelay(hitable[i], hitable));
        }

        bool IsOnPath(Tile tile)
        {
            for (HitTreeData node = this; node != null; node = node.parent)
                if (node.hitData != null && node.hitData.tile == tile)
                    return true;
            return false;
        }

        public bool IsFromBoost()
        {
            return parent != null && parent.hitData != null && parent.hitData.playObject != null && parent.hitData.playObject.GetIsBoost();
        }
    }

    /// <summary>
    /// A listener told of every destroyed piece (GameHandler.OnPlayobjectDestroyedEvents), by
    /// priority from 8 down to 0.
    /// </summary>
    public class PlayobjectDestroyedEvent
    {
        public int priority;
        public Action<PlayObjectBaseLogic> action;

        public int getPriotiy()
        {
            return priority;
        }
    }
}
