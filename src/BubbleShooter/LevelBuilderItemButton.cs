using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// One piece of the bubble builder's palette: its level id and the placement rules that
    /// LevelBuilderHandler checks. Its Button is wired to LevelBuilderHandler.SetCellMainTypeOnClick,
    /// SetCellSubTypeOnClick or SetCellBackTypeOnClick with the id, for the layer the piece goes on.
    /// </summary>
    public class LevelBuilderItemButton : MonoBehaviour
    {
        public Sprite sprite;
        public int id;

        public bool isObjective;
        public Sprite objectiveSprite;
        public int forceMinColors;

        // The cell's main layer must be a normal bubble or a balloon.
        public bool OnlyOnNormalOrBalloon;
        // No other layer of the cell may hold anything.
        public bool AloneInTile;
    }
}
