using System.Collections.Generic;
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
                item.front = name is "FRONT_ICE" or "JAIL" or "CHAINS";
                item.isBack = name == "JELLY";
            }
            SceneKit.Activate();
        }

        // The piece ids: the values of ObviNorTwo.PlayObjectBaseLogic.PlayObjectType (NON aside), copied
        // while that file does not compile yet, then MatchThreeTwo's normal cubes of a set colour A-F
        // (ids above 10000, GameHandler.ConvertMainType).
        static IEnumerable<(int, string)> Pieces()
        {
            var runs = new[]
            {
                (1, "NORMAL_CUBE MISSLE_HORIZONTAL MISSLE_VERTICAL BOMB COLOR_DESTROY NONE_REGULAR EMPTY_TILE"),
                (1001, "LEGO_COLOR_A LEGO_COLOR_B LEGO_COLOR_C LEGO_COLOR_D LEGO_COLOR_E LEGO_COLOR_F LEGO_WHITE "
                + "JAR_COLOR_A JAR_COLOR_B JAR_COLOR_C JAR_COLOR_D JAR_COLOR_E JAR_COLOR_F JAR_ALL_COLOR "
                + "ROCKET_CUBE_COLOR_A ROCKET_CUBE_COLOR_B ROCKET_CUBE_COLOR_C ROCKET_CUBE_COLOR_D "
                + "ROCKET_CUBE_COLOR_E ROCKET_CUBE_COLOR_F BOMB_CUBE_COLOR_A BOMB_CUBE_COLOR_B BOMB_CUBE_COLOR_C "
                + "BOMB_CUBE_COLOR_D BOMB_CUBE_COLOR_E BOMB_CUBE_COLOR_F BUBBLE BOX FRONT_ICE JAIL CHAINS SPREADING "
                + "TOY CUBE_CHANGE_COLOR TOASTER_COLOR_A TOASTER_COLOR_B TOASTER_COLOR_C TOASTER_COLOR_D "
                + "TOASTER_ALL_COLORS BOSS_BOTTLE_COLOR CANS BOWLING BOSS_CHARACTAER_A CRYSTAL_BALL_A "
                + "CRYSTAL_BALL_B CRYSTAL_BALL_C CRYSTAL_BALL_D CRYSTAL_BALL_E BOSS_CHARACTAER_B BUBBLE_MACHINE "
                + "ICE_MACHINE DIAMOND_VALUT BIRD_CLOCK_HOUSE BIRD_HEART_HOUSE SOAP_A SOAP_B RABIT_HAT BOOST_CRATE "
                + "PENGUINE_ICE MOVING_PIG TOY_MACHINE CHICK_EGG MONEY_VAULT BALL BALL_MACHINE DUCK BALLOON_A "
                + "BALLOON_B BALLOON_C BALLOON_D BALLOON_E BALLOON_MACHINE CHOCOLATE_EGG COLOR_BOX_A COLOR_BOX_B "
                + "COLOR_BOX_C COLOR_BOX_D COLOR_BOX_E CHOCOLATE_EGG_MACHINE BOMB_CRATE SHAVSHEVET ROCKETSHIP_A "
                + "ROCKETSHIP_B ROCKETSHIP_C ROCKETSHIP_D ROCKETSHIP_E HELICOPTER SPACESHIP COLOR_BOTTLE PINK_CANDY "
                + "WALL_A WALL_B WALL_C WALL_D WALL_E CLAM ORANGE_JAR KIWI MOLE JELLY LIGHTBULB COLOR_RINGS SQUIDE "
                + "JAR_LINE_BOXS LIGHT_WALL"),
                (10001, "NORMAL_CUBE_A NORMAL_CUBE_B NORMAL_CUBE_C NORMAL_CUBE_D NORMAL_CUBE_E NORMAL_CUBE_F"),
            };
            foreach (var (first, names) in runs)
            {
                int id = first;
                foreach (var name in names.Split(' ')) yield return (id++, name);
            }
        }
    }
}
