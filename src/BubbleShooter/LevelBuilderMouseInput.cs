using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// Selects the bubble builder's cells: a tap on a cell selects it, a second tap unselects it.
    /// </summary>
    public class LevelBuilderMouseInput : ObviNor.Builder.CellSelection<LevelBuilderGridCell>
    {
        public static LevelBuilderMouseInput instance;

        void Awake()
        {
            instance = this;
        }

        protected override GameObject Marker(LevelBuilderGridCell cell)
        {
            return cell.selection;
        }
    }
}
