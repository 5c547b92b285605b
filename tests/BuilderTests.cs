/*
 * Exercises the level builder scene. Item buttons write main, front and back layer ids into the
 * selected cells, the show command prints them, and board games return to the editor.
 */
using System.Linq;
using ObviNor.Builder;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BuilderTests : GameTest
    {
        /// <summary>
        /// Single throws unless exactly one button has that name, so each piece maps to one id.
        /// </summary>
        static int Id(string piece) => Object.FindObjectsOfType<LevelBuilderItemButton>().Single(b => b.name == piece).id;

        [Fact]
        public void ItemButtonsSetTheLayersOfTheSelectedCells()
        {
            // Clicks with nothing selected (first and last) change nothing; a second tap unselects.
            Play("scene BloackBlastLevelBuilder", "click BOX", "tap 2 3", "tap 4 5", "click BOMB", "click JAIL", "click JELLY",
                "tap 2 3", "click NORMAL_CUBE", "tap 4 5", "click BOX", "show");
            // Both cells got BOMB, JAIL and JELLY. Unselecting (2, 3) before NORMAL_CUBE limits
            // that change to (4, 5), and no Selected line prints because nothing stays selected.
            Assert.Equal(new[] { "Back (2, 3) [JELLY]", "Main (2, 3) [BOMB]", "Front (2, 3) [JAIL]",
                    "Back (4, 5) [JELLY]", "Main (4, 5) [NORMAL_CUBE]", "Front (4, 5) [JAIL]" },
                Output.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Main ") || l.StartsWith("Front ")
                    || l.StartsWith("Back ") || l.StartsWith("Selected ")));
            var cells = Object.FindObjectsOfType<LevelBuilderGridCell>();
            Assert.Equal(81, cells.Length);
            // A cell counts as set when its three ids sum to nonzero.
            Assert.Equal(new[] { (Id("BOMB"), Id("JAIL"), Id("JELLY")), (Id("NORMAL_CUBE"), Id("JAIL"), Id("JELLY")) },
                cells.Where(c => c.MainType + c.SubType + c.BackType != 0).Select(c => (c.MainType, c.SubType, c.BackType)));
        }

        [Theory]
        [InlineData("GameObviNorTwo")]
        [InlineData("Match")]
        public void ABoardGameGoesBackToTheEditor(string game)
        {
            // Each board game opens straight from its scene and goes back to the 81-cell editor.
            Play("scene " + game, "wait 1", "click BackToEditorButton", "wait 0.1");
            Assert.Equal("BloackBlastLevelBuilder", UnityEngine.Engine.CurrentScene);
            Assert.Equal(81, Object.FindObjectsOfType<LevelBuilderGridCell>().Length);
        }
    }
}
