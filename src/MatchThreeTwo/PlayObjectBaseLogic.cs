using System.Collections.Generic;
using UnityEngine;

namespace MatchThreeTwo
{
    /// <summary>
    /// Game-side state of one board piece; its view is a PlayObjectBaseUI. The defaults describe a
    /// plain blocker that sits on its tile, does not fall, and breaks after its lives are hit away;
    /// each piece class overrides the queries its kind changes.
    /// </summary>
    public class PlayObjectBaseLogic
    {
        // Level files store these numbers (M, S and B codes; M above 10000 is a normal cube of colour
        // M - 10000). The coloured families sit in the 1001+ blocks Board.GetSubByMain reads.
        public enum PlayObjectType
        {
            NON = 0, NORMAL_CUBE = 1, MISSLE_HORIZONTAL = 2, MISSLE_VERTICAL = 3, BOMB = 4, COLOR_SWITCH = 5,
            COLOR_DESTROY = 6, EMPTY_TILE = 7, CUBE_CHANGE_COLOR = 8, BUBBLE = 9, BOX = 10, FRONT_ICE = 11,
            JAIL = 12, CHAINS = 13, SPREADING = 14, TOY = 15,
            LEGO_WHITE = 1000, LEGO_COLOR_A, LEGO_COLOR_B, LEGO_COLOR_C, LEGO_COLOR_D, LEGO_COLOR_E, LEGO_COLOR_F,
            JAR_ALL_COLOR = 1007, JAR_COLOR_A, JAR_COLOR_B, JAR_COLOR_C, JAR_COLOR_D, JAR_COLOR_E, JAR_COLOR_F,
            JAR_LINE_BOXS = 1014,
            ROCKET_CUBE_COLOR_A = 1015, ROCKET_CUBE_COLOR_B, ROCKET_CUBE_COLOR_C, ROCKET_CUBE_COLOR_D, ROCKET_CUBE_COLOR_E, ROCKET_CUBE_COLOR_F,
            BOMB_CUBE_COLOR_A = 1021, BOMB_CUBE_COLOR_B, BOMB_CUBE_COLOR_C, BOMB_CUBE_COLOR_D, BOMB_CUBE_COLOR_E, BOMB_CUBE_COLOR_F,
            BOSS_BOTTLE_COLOR = 1027, CANS, BOWLING, BOSS_CHARACTAER_A, BUBBLE_MACHINE, ICE_MACHINE, DIAMOND_VALUT,
            TOASTER_ALL_COLORS = 1034, TOASTER_COLOR_A, TOASTER_COLOR_B, TOASTER_COLOR_C, TOASTER_COLOR_D,
            RABIT_HAT = 1039, BOOST_CRATE, PENGUINE_ICE, MOVING_PIG, CHICK_EGG,
            CRYSTAL_BALL_A = 1044, CRYSTAL_BALL_B, CRYSTAL_BALL_C, CRYSTAL_BALL_D, CRYSTAL_BALL_E,
            MONEY_VAULT = 1049, BALL, BALL_MACHINE, DUCK, CHOCOLATE_EGG, CHOCOLATE_EGG_MACHINE, BOMB_CRATE, SHAVSHEVET,
            HELICOPTER, SPACESHIP, BOSS_CHARACTAER_B, COLOR_BOTTLE, PINK_CANDY, CLAM, ORANGE_JAR, BALLOON_MACHINE,
            SOAP_A = 1065, SOAP_B,
            BALLOON_A = 1067, BALLOON_B, BALLOON_C, BALLOON_D, BALLOON_E, KIWI, MOLE,
            COLOR_BOX_A = 1074, COLOR_BOX_B, COLOR_BOX_C, COLOR_BOX_D, COLOR_BOX_E, BIRD_HEART_HOUSE, JELLY, LIGHTBULB,
            ROCKETSHIP_A = 1082, ROCKETSHIP_B, ROCKETSHIP_C, ROCKETSHIP_D, ROCKETSHIP_E, COLOR_RINGS, SQUIDE,
            BIRD_CLOCK_HOUSE = 1089, TOY_MACHINE,
            WALL_A = 1091, WALL_B, WALL_C, WALL_D, WALL_E, LIGHT_WALL, RAILS
        }
        public enum PlayObjectColor { NON = 0, A = 1, B = 2, C = 3, D = 4, E = 5, F = 6 }
        public enum CanBeHitTypes { ALL, SAME_COLOR, BOOST, NON }

        /// <summary>Stamp of one "what would a hit reach" count; see Tile.GetIsProgressObjectiveCompletion.</summary>
        public static int FakeHitCount;

        public PlayObjectType MainType;
        public PlayObjectColor SubType;
        /// <summary>The colour a colour boost clears, taken from the piece it was swapped with.</summary>
        public PlayObjectColor HitSubType;
        public Tile CurrentTile;
        public int customID;
        public bool createdFromSaveState;
        public bool hitByPlayerMove;
        public bool forceHitOnFinishMatch;
        public bool disableBreakEffect;
        public bool fillConsumed;
        public PlayObjectBaseLogic flagForColorDestroy;
        public int MyFakeHitCount;
        public int objectLives = 1;
        protected PlayObjectBaseUI ui;
        /// <summary>Set once the piece is gone; a hidden combo piece keeps its tile until a hit reaches it.</summary>
        protected bool destroyed;
        bool reported;
        int logicHitCount = -1;
        List<Tile> tiles = new List<Tile>();

        public virtual CanBeHitTypes GetCanBeHitType() { return CanBeHitTypes.ALL; }
        public virtual bool GetIsMain() { return true; }
        public virtual bool GetIsBoost() { return false; }
        public virtual bool GetIsOneTileSwitchBoost() { return false; }
        public virtual bool CanBeUsedForShapesMatch() { return false; }
        public virtual bool GetIsFallDown() { return false; }
        public virtual bool GetIsBlockFallDown() { return false; }
        public bool GetIsFallDownVerticalOnly() { return false; }
        public virtual bool GetIsBlockTileTouch() { return false; }
        public virtual bool GetCanBeTouched() { return false; }
        public virtual bool GetCanBeHitByNeighbor() { return true; }
        public virtual bool GetCanHitNeighbor() { return false; }
        public virtual int GetDestroyPriority() { return 0; }
        public virtual int GetSpreadPriority() { return 2; }
        public virtual float GetUIHitDelay(Tile tile, List<Tile> hitableTiles) { return 0; }
        public virtual List<Tile> GetHitableTiles() { return new List<Tile>(); }
        public virtual void PreOnHit(HitTreeData data, CounterByReferance counter) { }
        public void OnCantClick(CounterByReferance counter) { }
        public void OnChangeCubeSign(int nearMatchColorsCount) { }
        public virtual void OnMoveDownFinish() { }

        /// <summary>SAME_COLOR pieces take only hits that come from a piece of their colour.</summary>
        public bool GetCanBeHit(HitTreeData data)
        {
            if (GetCanBeHitType() == CanBeHitTypes.NON)
                return false;
            if (GetCanBeHitType() != CanBeHitTypes.SAME_COLOR)
                return true;
            var hitter = data.parent == null || data.parent.hitData == null ? data.hitData.playObject : data.parent.hitData.playObject;
            return hitter == null || hitter.SubType == SubType;
        }

        /// <summary>A piece takes one hit per logic pass, however many tiles or branches reach it.</summary>
        public bool GetLogicHitCountOnTile(Tile tile) { return logicHitCount != GameHandler.LogicCount; }
        public void SetLogicHitCountOnTile(Tile tile) { logicHitCount = GameHandler.LogicCount; }

        /// <summary>Moves the piece; the tiles it leaves and enters report to GameHandler.</summary>
        public void SetTile(Tile tile)
        {
            Tile old = CurrentTile;
            CurrentTile = tile;
            this.tiles = tile == null ? new List<Tile>() : new List<Tile>() { tile };
            if (old != null)
                old.OnPlayObjectExit(this);
            if (tile != null)
                tile.OnPlayObjectEnter(this);
        }

        /// <summary>A piece that covers several tiles is held by each; CurrentTile stays its corner.</summary>
        public void SetTile(List<Tile> tiles)
        {
            this.tiles = new List<Tile>(tiles);
            for (int i = 0; i < tiles.Count; i++)
                tiles[i].OnPlayObjectEnter(this);
        }

        public void SetTypes(PlayObjectType mainType, PlayObjectColor subType)
        {
            MainType = mainType;
            SubType = subType;
        }

        public virtual void OnCreate()
        {
            LevelObjectives.instance.OnPlayobjectCreated(this);
        }

        /// <summary>The view is a clone of the UI prefab named after the class (NormalCubeLogic - NormalCubeUI), else "PlayObjectUI".</summary>
        public virtual PlayObjectBaseUI CreatePlayObjectUI()
        {
            string name = GetType().Name.Replace("Logic", "UI");
            GameObject prefab = ObviNor.ReferanceHandler.instance.GetPlayObjectPrefab(name);
            ui = Object.Instantiate(prefab).GetComponent<PlayObjectBaseUI>();
            return ui;
        }

        public PlayObjectBaseUI GetUI() { return ui; }

        public virtual void OnHit(HitTreeData data, CounterByReferance counter, bool ignoreCreation)
        {
            forceHitOnFinishMatch = false;
            if (destroyed)
            {
                Leave();
                return;
            }
            objectLives--;
            if (ui != null)
                ui.OnHitEvent(data, counter);
            if (objectLives <= 0)
            {
                GameHandler.instance.OnScoreMade(CurrentTile.GetPosition(), 20, disableBreakEffect);
                DestroySelfDisableEffect(true);
            }
        }

        /// <summary>
        /// Destroys the piece without its break effect. leaveTile false keeps it on its tile, still
        /// known there but spent (a combo's pieces, which fly together first), until a hit reaches
        /// it; silent skips the destroy report (objectives, destroy listeners, item events), now and
        /// later. Silent with leaveTile false only does that: the piece stays live (a colour switch
        /// combo's new boosts, which go off when its hit chain reaches them).
        /// </summary>
        public void DestroySelfDisableEffect(bool leaveTile = false, bool silent = false)
        {
            if (!reported && !silent)
                GameHandler.instance.OnPlayobjectDestroyed(this);
            reported = true;
            if (leaveTile || !silent)
                destroyed = true;
            if (leaveTile)
                Leave();
        }

        void Leave()
        {
            List<Tile> old = tiles;
            tiles = new List<Tile>();
            CurrentTile = null;
            for (int i = 0; i < old.Count; i++)
                old[i].OnPlayObjectExit(this);
            if (ui != null)
                ui.Vanish(null);
        }

        public void OnShowCreationEffect(CounterByReferance counter)
        {
            if (ui == null || GameHandler.instance.OnlyLogic)
                return;
            GameHandler.instance.StartCoroutine(GameHandler.instance.RaiseEffect(ReferanceHandler.instance.CreationEffect, CurrentTile.GetPosition(), counter));
        }

        /// <summary>The pieces of a combo fly to the clicked tile while BoostCombineEffect plays.</summary>
        public void OnBoostCombineEffect(bool isClickedTile)
        {
            if (ui != null && !isClickedTile)
                BoostCombineEffect.instance.Pieces.Add(ui);
        }

        /// <summary>Gathers the view onto the tile that turns into a special.</summary>
        public void MoveToCenter(Vector3 center, CounterByReferance counter)
        {
            if (ui != null && !GameHandler.instance.OnlyLogic)
                GameHandler.instance.StartCoroutine(ui.MoveTo(center, 0.15f, counter));
        }
    }

    /// <summary>The older piece model, still named by Tile's and GameHandler's unused paths; its numbers are the new model's.</summary>
    public class PlayObject
    {
        public enum PlayObjectType { Non = 0, MISSLE_VERTICAL = 3, BOMB = 4, COLOR_DESTROY = 6 }
        public enum PlayObjectColor { NON = 0, A = 1, B = 2, C = 3, D = 4, E = 5, F = 6 }
    }
}
