using System;
using System.Collections.Generic;
using System.Linq;
using ObviNor.Builder;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        // The block games' level builder: a 9x9 grid (cell X Y at world point X Y), the input that
        // selects cells, and one item button per piece id of the two board games.
        static void BuildBlockLevelBuilder()
        {
            var camera = SceneKit.Camera();
            camera.transform.position = new Vector3(4, 4, -10);
            camera.orthographicSize = 8;
            var grid = SceneKit.Obj("Grid").transform;
            for (int x = 0; x < 9; x++)
                for (int y = 0; y < 9; y++)
                {
                    var go = SceneKit.Obj("Cell " + x + " " + y, grid, new Vector3(x, y, 0));
                    go.AddComponent<BoxCollider2D>();
                    var cell = go.AddComponent<LevelBuilderGridCell>();
                    cell.back = SceneKit.Obj("Back", go.transform).AddComponent<SpriteRenderer>();
                    cell.main = SceneKit.Obj("Main", go.transform).AddComponent<SpriteRenderer>();
                    cell.front = SceneKit.Obj("Front", go.transform).AddComponent<SpriteRenderer>();
                    cell.selection = SceneKit.SpriteObj("Selected", go.transform, active: false).gameObject;
                }
            SceneKit.Obj("Input").AddComponent<LevelBuilderInput>();
            var palette = SceneKit.Obj("Canvas").transform;
            foreach (var (id, name) in Pieces())
            {
                var item = SceneKit.Button(name, palette, null).gameObject.AddComponent<LevelBuilderItemButton>();
                item.id = id;
                item.front = name.Replace("M3_", "") is "FRONT_ICE" or "JAIL" or "CHAINS";
                item.isBack = name.Replace("M3_", "") == "JELLY";
            }
            SceneKit.Activate();
        }

        // The piece ids: the block game's piece types, the match-3's (its names marked M3_), and the
        // match-3's normal cubes of a set colour A-F (ids above 10000, GameHandler.ConvertMainType).
        static IEnumerable<(int, string)> Pieces() =>
            Enum.GetValues<ObviNorTwo.PlayObjectBaseLogic.PlayObjectType>().Where(t => t != 0).Select(t => ((int)t, t.ToString()))
                .Concat(Enum.GetValues<MatchThreeTwo.PlayObjectBaseLogic.PlayObjectType>().Where(t => t != 0).Select(t => ((int)t, "M3_" + t)))
                .Concat(Enumerable.Range(1, 6).Select(i => (10000 + i, "NORMAL_CUBE_" + (char)('A' + i - 1))));
    }
}
