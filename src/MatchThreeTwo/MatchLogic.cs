using System;
using System.Collections.Generic;
using UnityEngine;

namespace MatchThreeTwo
{
    /// <summary>
    /// Finds same-colour groups and the line shapes in them: three in a row clears, four makes a
    /// missile, a cross of two lines (L or T) a bomb, five a colour switch.
    /// </summary>
    public static class MatchLogic
    {
        public static int RecursiveSearchCounter;

        /// <summary>
        /// Adds start and every tile joined to it through neighbours whose piece can join a shape
        /// match in start's colour; each tile is visited once per searchIndex. A start whose piece
        /// can join no shape (and is no swap boost) gives an empty list.
        /// </summary>
        public static void FindNearTilesByColor(Tile start, Tile current, List<Tile> result, int searchIndex, bool ignoreCreationAndMove)
        {
            if (current.RecursiveSearchCounter == searchIndex)
                return;
            current.RecursiveSearchCounter = searchIndex;
            PlayObjectBaseLogic startObject = start.GetMainObject();
            PlayObjectBaseLogic playObject = current.GetMainObject();
            if (startObject == null || playObject == null)
                return;
            bool joins = current == start ? playObject.CanBeUsedForShapesMatch() || playObject.GetIsOneTileSwitchBoost()
                : playObject.CanBeUsedForShapesMatch() && startObject.CanBeUsedForShapesMatch() && playObject.SubType == startObject.SubType;
            if (!joins)
                return;
            result.Add(current);
            for (int i = 0; i < current.Neighbors.Count; i++)
                FindNearTilesByColor(start, current.Neighbors[i], result, searchIndex, ignoreCreationAndMove);
        }

        /// <summary>
        /// The shapes in group that run through a starter, largest first; a tile joins one shape
        /// only. On a player's move (ignoreCreation false) a swapped swap boost goes off alone.
        /// </summary>
        public static List<MatchResult> GetShapesMatchResults(List<Tile> starters, List<Tile> group, bool ignoreCreation)
        {
            List<MatchResult> results = new List<MatchResult>();
            List<Tile> free = new List<Tile>(group);
            for (int i = 0; i < starters.Count && !ignoreCreation; i++)
            {
                PlayObjectBaseLogic playObject = starters[i].GetMainObject();
                if (playObject != null && playObject.GetIsOneTileSwitchBoost())
                {
                    results.Add(new MatchResult() { starter = starters[i], members = new List<Tile>() });
                    free.Remove(starters[i]);
                }
            }
            while (true)
            {
                MatchResult best = null;
                for (int i = 0; i < starters.Count; i++)
                {
                    MatchResult result = free.Contains(starters[i]) ? GetShape(starters[i], free) : null;
                    if (result != null && (best == null || result.matchType > best.matchType))
                        best = result;
                }
                if (best == null)
                    return results;
                results.Add(best);
                free.Remove(best.starter);
                for (int i = 0; i < best.members.Count; i++)
                    free.Remove(best.members[i]);
            }
        }

        /// <summary>A line of three or more through a starter, within candidates; null when none.</summary>
        public static MatchResult GetMatchThree(List<Tile> starters, List<Tile> candidates)
        {
            for (int i = 0; i < starters.Count; i++)
            {
                MatchResult result = GetShape(starters[i], candidates);
                if (result != null)
                    return result;
            }
            return null;
        }

        static MatchResult GetShape(Tile starter, List<Tile> tiles)
        {
            List<Tile> h = Line(starter, 1, 0, tiles);
            List<Tile> v = Line(starter, 0, 1, tiles);
            if (h.Count < 3 && v.Count < 3)
                return null;

            MatchResult result = new MatchResult() { starter = starter, members = new List<Tile>() };
            if (h.Count >= 5) result.matchType = MatchResult.EType.Horizontal_Five;
            else if (v.Count >= 5) result.matchType = MatchResult.EType.Vertical_Five;
            else if (h.Count >= 4 && v.Count >= 3) result.matchType = MatchResult.EType.Horizontal_Four_Vertical_Three;
            else if (v.Count >= 4 && h.Count >= 3) result.matchType = MatchResult.EType.Vertical_Four_Horizontal_Three;
            else if (h.Count >= 3 && v.Count >= 3) result.matchType = MatchResult.EType.Horizontal_Three_Vertical_Three;
            else if (h.Count == 4) result.matchType = MatchResult.EType.Horizontal_Four;
            else if (v.Count == 4) result.matchType = MatchResult.EType.Vertical_Four;
            else result.matchType = h.Count == 3 ? MatchResult.EType.Horizontal_Three : MatchResult.EType.Vertical_Three;

            if (h.Count >= 3) result.members.AddRange(h);
            if (v.Count >= 3) result.members.AddRange(v);
            result.members.RemoveAll(t => t == starter);

            PlayObjectBaseLogic.PlayObjectType special = PlayObjectBaseLogic.PlayObjectType.NON;
            if (result.matchType >= MatchResult.EType.Horizontal_Five) special = PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH;
            else if (result.matchType >= MatchResult.EType.Horizontal_Three_Vertical_Three) special = PlayObjectBaseLogic.PlayObjectType.BOMB;
            // A missile flies across its line: a row of four makes a vertical one.
            else if (result.matchType == MatchResult.EType.Horizontal_Four) special = PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            else if (result.matchType == MatchResult.EType.Vertical_Four) special = PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL;
            if (special != PlayObjectBaseLogic.PlayObjectType.NON)
            {
                result.actionType = MatchResult.EActionType.ChangeOnlyStarter;
                result.changeMain = special;
                result.changeSub = starter.GetMainObject().SubType;
            }
            return result;
        }

        /// <summary>The unbroken run of tiles through starter along (dx, dy), starter included.</summary>
        static List<Tile> Line(Tile starter, int dx, int dy, List<Tile> tiles)
        {
            List<Tile> line = new List<Tile>() { starter };
            for (int sign = -1; sign <= 1; sign += 2)
            {
                for (int step = 1; ; step++)
                {
                    Tile tile = Board.GetTile(starter.GetX() + dx * step * sign, starter.GetY() + dy * step * sign);
                    if (tile == null || !tiles.Contains(tile))
                        break;
                    line.Add(tile);
                }
            }
            return line;
        }
    }

    public class MatchResult
    {
        /// <summary>Ordered by the size of the shape; the easing code compares them.</summary>
        public enum EType
        {
            Horizontal_Three, Vertical_Three, Horizontal_Four, Vertical_Four, Horizontal_Three_Vertical_Three,
            Horizontal_Four_Vertical_Three, Vertical_Four_Horizontal_Three, Horizontal_Five, Vertical_Five
        }
        /// <summary>DestroyAll clears every tile; ChangeOnlyStarter turns the starter into changeMain.</summary>
        public enum EActionType { DestroyAll, ChangeOnlyStarter }

        public Tile starter;
        public List<Tile> members;
        public EType matchType;
        public EActionType actionType;
        public PlayObjectBaseLogic.PlayObjectType changeMain;
        public PlayObjectBaseLogic.PlayObjectColor changeSub;
    }

    /// <summary>A possible move: the piece on move, swapped onto center, lines up with members.</summary>
    public class Hint
    {
        public Tile move;
        public Tile center;
        public List<Tile> members;

        public Hint(Tile move, Tile center, List<Tile> members)
        {
            this.move = move;
            this.center = center;
            this.members = members;
        }
    }

    public class ShuffleReferance
    {
        public PlayObjectBaseLogic A;
        public PlayObjectBaseLogic B;
    }

    /// <summary>One step of a falling piece: move to pos, or wait hidden while others move.</summary>
    public class PlayObjectMovePhase
    {
        public enum ActionType { move, hide }
        public ActionType type;
        public Vector3 pos;
    }

    public class MainAndSub
    {
        public PlayObjectBaseLogic.PlayObjectType Main;
        public PlayObjectBaseLogic.PlayObjectColor Sub;
    }

    /// <summary>A listener for destroyed pieces; GameHandler runs them from priority 8 down to 0.</summary>
    public class PlayobjectDestroyedEvent
    {
        public int priority;
        public Action<PlayObjectBaseLogic> action;

        public PlayobjectDestroyedEvent(int priority, Action<PlayObjectBaseLogic> action)
        {
            this.priority = priority;
            this.action = action;
        }

        public int getPriotiy() { return priority; }
    }

    /// <summary>
    /// The hits of one destroy pass as a tree: the root's children are the tiles struck first,
    /// and each piece that hits further (a missile's row, a bomb's square) adds its tiles below
    /// it, each later by the hitter's UI delay.
    /// </summary>
    public class HitTreeData
    {
        public HitTreeData parent;
        public HitData hitData;
        public List<HitTreeData> childrens = new List<HitTreeData>();
        float delay;

        public float GetDelay() { return delay; }

        /// <summary>With forceBoost (a combo) the pieces on the listed tiles go off with no wait.</summary>
        public static void CreateWithList(HitTreeData root, List<Tile> tiles, bool forceBoost)
        {
            for (int i = 0; i < tiles.Count; i++)
                Add(root, tiles[i], 0, forceBoost);
        }

        static void Add(HitTreeData parent, Tile tile, float delay, bool noWait)
        {
            HitTreeData node = new HitTreeData() { parent = parent, delay = delay };
            node.hitData = new HitData() { tile = tile, playObject = tile.GetMainObject() };
            parent.childrens.Add(node);
            // A tile reached again later returns nothing, so each tile spreads once.
            List<Tile> hitable = tile.GetHitableTiles(delay);
            for (int i = 0; i < hitable.Count; i++)
            {
                if (hitable[i] != tile)
                    Add(node, hitable[i], delay + (noWait ? 0 : tile.GetUIHitDelay(hitable[i], hitable)), false);
            }
        }
    }

    public class HitData
    {
        public Tile tile;
        public PlayObjectBaseLogic playObject;
    }
}
